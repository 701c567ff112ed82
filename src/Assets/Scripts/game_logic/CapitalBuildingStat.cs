/// <summary>
/// One stat value of a building level; CapitalBuildingLevel.GetStat matches entries by
/// CapitalBuildingStatID.
/// </summary>
public class CapitalBuildingStat
{
    public int ID;
    public int CapitalBuildingLevelID;
    public int CapitalBuildingStatID;
    public int Value;
}
