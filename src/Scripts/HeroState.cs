/// <summary>
/// Eight hero states; Idle is 0, the default of an unset field.
/// </summary>
public enum HeroState
{
    Idle,
    Walk,
    Shoot,
    Reload,
    NullReload,
    Death,
    Disappear,
    Inactive
}
