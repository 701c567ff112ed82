/// <summary>
/// Clan war reward rows: by place range for the whole war, and by place difference for single
/// battles.
/// </summary>
public class ClanWarReward
{
    public int ID;
    public int PlaceFrom;
    public int PlaceTo;
    public int LoseClanRating;
    public int LoseRewardID;
    public int WinClanRating;
    public int WinRewardID;
}

public class ClanWarBattleReward
{
    public int ID;
    public int DiffPlace;
    public int WinRatingBonus;
    public int WinRewardID;
    public int LoseRewardID;
    public int LosseRatingBonus;
}
