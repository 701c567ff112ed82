/// <summary>
/// Codes of message windows (WarningWindow.Code): the short-lived message and the big one (NeedBuildingWindow).
/// </summary>
public static class WarningWindowState
{
    public const int TEMPORARY = 1;
    public const int BIG = 4;
}
