/// <summary>
/// Row giving how many buildings of a capital type a given town hall level allows.
/// </summary>
public class BuildingLimit
{
    public int ID;
    public int TownhallLevel;
    public int CapitalBuildingID;
    public int BuildingAmount;
}
