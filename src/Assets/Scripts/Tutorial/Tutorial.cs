/// <summary>
/// Client-side tutorial record; AdditionalTutor reads its ID, ConditionStepID, isWaitForReward,
/// name and description keys, and rewardType.
/// </summary>
public class Tutorial
{
    public int ID;
    public int ConditionStepID;
    public string NameTutorial;
    public string Description;
    public int RewardExp;
    public int RewardGems;
    public int RewardGold;
    public int RewardDonateCorrency;
    public bool isWaitForReward;
    public bool isAdditionalTutorial;
    public int rewardId;
    public AdditionalTutor.RewardType rewardType;
}
