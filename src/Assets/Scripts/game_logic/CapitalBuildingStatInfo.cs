/// <summary>
/// Data record of a stat type: its ID, name and description strings.
/// </summary>
public class CapitalBuildingStatInfo
{
    public int ID;
    public string _Name;
    public string _Description;
}
