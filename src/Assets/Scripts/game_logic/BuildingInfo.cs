/// <summary>
/// City building type row with names, an inclusive city type range, a reward ID and a count.
/// </summary>
public class BuildingInfo
{
    public int ID;
    public string _Name;
    public string _Description;
    public int ConditionIdFrom;
    public int ConditionIdTo;
    public int RewardID;
    public int BuildingCount;
}
