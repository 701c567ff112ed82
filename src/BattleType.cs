/// <summary>
/// Kinds of battle: city capture, quest, PVP, clan war and raid.
/// </summary>
public enum BattleType
{
    CityCapture,
    Quest,
    PVP,
    ClanWar,
    Raid
}
