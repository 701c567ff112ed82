/// <summary>
/// Data record: a Price with a TimeFrom to TimeTo range and an ID.
/// </summary>
public class CapitalBuildingPrice
{
    public int ID;
    public int TimeFrom;
    public int TimeTo;
    public int Price;
}
