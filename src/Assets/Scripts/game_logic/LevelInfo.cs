/// <summary>
/// Player level row: the total experience for the level and its resource rewards.
/// </summary>
public class LevelInfo
{
    public int ID;
    public int Level;
    public int TotalExp;
    public int GoldReward;
    public int CrystalReward;
    public int PremiumReward;
}
