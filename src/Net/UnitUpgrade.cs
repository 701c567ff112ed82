/// <summary>
/// Plain pair of a static unit id and its upgrade level.
/// </summary>
public class UnitUpgrade
{
    public int UnitID;
    public int UnitLevel;
}
