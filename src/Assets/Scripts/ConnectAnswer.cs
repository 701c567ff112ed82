/// <summary>
/// Answer to "hi" (ServerController.ParseAnswer).
/// </summary>
public class ConnectAnswer
{
    /// <summary>
    /// Not marked [Serializable], so Unity does not serialize it as a nested field.
    /// </summary>
    public int timestamp;
    public string status;
}
