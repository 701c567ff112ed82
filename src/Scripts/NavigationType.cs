/// <summary>
/// Three navigation modes; Free is 0, the default of an unset field.
/// </summary>
public enum NavigationType
{
    Free,
    FindPlace,
    FindPath
}
