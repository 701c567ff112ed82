/// <summary>
/// Requirement row combining time, resource costs, user level, capital building level, science and
/// mission progress.
/// </summary>
public class ConditionInfo
{
    public int ID;
    public int Time;
    public int Gold;
    public int Provision;
    public int MagicDust;
    public int QuestPoints;
    public int DonateCurrency;
    public int UserLevel;
    public int CapitalBuildingID;
    public int CapitalBuildingLevel;
    public int ScienceUnitID;
    public int ScienceCommonID;
    public int MissionID;
    public int MissionPoints;
}
