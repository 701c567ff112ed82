/// <summary>
/// Codes of message windows (WarningWindow.Code) used by the builders.
/// </summary>
public enum WindowMessegeType
{
    Warning = 1,
    ModelConvert = 6
}
