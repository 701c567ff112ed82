// Which admin buttons ClanAdminButtons shows for the selected member.
public enum EditMode
{
    Simple,
    Admin,
    Elder
}
