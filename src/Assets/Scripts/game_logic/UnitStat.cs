/// <summary>
/// Unit stat definition with an id, a name and a description.
/// </summary>
public class UnitStat
{
    public int ID;
    public string Name;
    public string Description;
}
