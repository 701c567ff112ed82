/// <summary>
/// Three battle button states; Info is 0, the default of an unset field.
/// </summary>
public enum BattleButtonState
{
    Info,
    Disabled,
    Active
}
