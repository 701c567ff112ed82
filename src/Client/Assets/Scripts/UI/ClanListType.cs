// Which clan list a ClanListUpdateGroup shows.
public enum ClanListType
{
    Search,
    Top
}
