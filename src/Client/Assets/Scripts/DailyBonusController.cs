using SimpleJSON;

public class DailyBonusController
{
    public struct BonusData
    {
        public int serverBonusID;
        public int dailyBonusID;
        public int startTime;
    }

    public static bool IsHaveBonus
    {
        get; private set;
    }

    /// <summary>
    /// The bonus obtained last
    /// </summary>
    public BonusData CurBonusData
    {
        get; private set;
    }

    /// <summary>
    /// The bonus to obtain next
    /// </summary>
    public BonusData NextBonusData
    {
        get; private set;
    }

    /// <summary>
    /// Parses the last item of the user's "daily_bonus" list
    /// </summary>
    public void Parse(JSONNode node)
    {
        IsHaveBonus = !node.IsNull();

        if (IsHaveBonus)
        {
            CurBonusData = NextBonusData;
            NextBonusData = new BonusData()
            {
                serverBonusID = node["id"].AsInt,
                dailyBonusID = node["daily_bonus_id"].AsInt,
                startTime = node["timestamp"].AsInt
            };
        }
        DailyChest.OnChestUpdate.InvokeSafe();
    }
}
