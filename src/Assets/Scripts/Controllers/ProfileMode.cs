/// <summary>
/// Profile window mode: the player's own profile (MainController.ProfileType.MyProfile).
/// </summary>
public static class ProfileMode
{
    /// <summary>
    /// A const is compiled into callers; changing it needs them rebuilt.
    /// </summary>
    public const MainController.ProfileType Profile = MainController.ProfileType.MyProfile;
}
