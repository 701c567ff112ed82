using System.Collections.Generic;

public class BuildingPrice
{
    public int ID;
    public int BuildingID;
    public int ConditionID;
    public int Count;
}

// Prices of one city building type, by the number of such buildings already built.
public class PriceList
{
    public int BuildingID;
    private List<BuildingPrice> prices = new List<BuildingPrice>();

    public PriceList(int buildingID)
    {
        BuildingID = buildingID;
    }

    public void AddPrice(BuildingPrice price)
    {
        prices.Add(price);
    }

    // The price row for count; past the table the highest row below it, before it the lowest row.
    public BuildingPrice GetPrice(int count)
    {
        BuildingPrice best = null;
        BuildingPrice lowest = null;
        foreach (BuildingPrice price in prices)
        {
            if (price.Count == count)
                return price;
            if (price.Count < count && (best == null || price.Count > best.Count))
                best = price;
            if (lowest == null || price.Count < lowest.Count)
                lowest = price;
        }
        return best ?? lowest;
    }
}
