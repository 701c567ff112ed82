/// <summary>
/// Two build window modes; NotBuilded is 0, the default of an unset field.
/// </summary>
public enum BuildWindowMode
{
    NotBuilded,
    Builded
}
