/// <summary>
/// Record of a reward: its dynamic and static ids, a clan war id and a Rewarded value.
/// </summary>
public class LastReward
{
    public int RewardDynamicID;
    public int ClanWarID;
    public int RewardStaticID;
    public int Rewarded;
}
