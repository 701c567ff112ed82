/// <summary>
/// One league's balance data: id, rating bounds, texts, donate and provision rewards for places 1-3
/// and other places, and per-fight win and loss rewards.
/// </summary>
public class LeagueInfo
{
    public int ID;
    public int MinRating;
    public int MaxRating;
    public string _Name;
    public string _Description;
    public int Place1Donate;
    public int Place1Provision;
    public int Place2Donate;
    public int Place2Provision;
    public int Place3Donate;
    public int Place3Provision;
    public int PlaceOtherDonate;
    public int PlaceOtherProvision;
    public int FightWinDonate;
    public int FightWinProvision;
    public int FightLooseDonate;
    public int FightLooseProvision;
}
