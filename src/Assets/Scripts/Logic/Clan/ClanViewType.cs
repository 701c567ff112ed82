// What the clan window shows: the player's own clan or another clan's profile.
public enum ClanViewType
{
    MyClan,
    Preview
}

// The clan window mode in which members can be promoted, demoted and kicked (the own clan).
public static class ClanEditMode
{
    public const ClanViewType Edit = ClanViewType.MyClan;
}
