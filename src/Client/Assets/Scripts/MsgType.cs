/// <summary>
/// Codes of message windows (WarningWindow.Code) for Interface.ShowMessageWindow.
/// </summary>
public static class MsgType
{
    public const int OK = 1;
    public const int DIALOG_WITH_NO = 3;
    public const int DIFFICULT_CITY = 5;
}
