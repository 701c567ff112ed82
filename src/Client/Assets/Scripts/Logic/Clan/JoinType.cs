// Clan join policy (ClanInfo.JoinType, server join_type); All is the search filter for any policy.
public enum JoinType
{
    All = 0,
    Open = 1,
    Invitations = 2,
    Closed = 3
}
