public enum ChatType
{
    General,
    Locale,
    Clan
}
