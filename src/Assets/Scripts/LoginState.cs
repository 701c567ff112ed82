/// <summary>
/// Progress of the login (ServerController.LoginStatus).
/// </summary>
public enum LoginState
{
    ConnectStart,
    ConnectOk,
    LoginStart,
    LoginOk
}
