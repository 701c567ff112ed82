/// <summary>
/// Answer to "register" / "register_android" (ServerController.ParseRegister).
/// </summary>
public class RegisterAnswer
{
    public int timestamp;
    public int user_id;
}
