/*
 * An island's ordered list of city IDs. Its counts look each city up in BalanceController to find
 * the captured cities and the built versus possible buildings.
 */
using System.Collections.Generic;

public class IslandInfo
{
    public int ID;
    public string _Name;
    public string _Desc;
    public int ConditionCityID;
    public List<int> CityList = new List<int>();

    public int LastCityID
    {
        // Returns 0 for an empty island, as GetFirstCityID does.
        get { return CityList.Count > 0 ? CityList[CityList.Count - 1] : 0; }
    }

    public void AddCityID(int cityID)
    {
        // Duplicates are ignored, so cities keep the order in which they were first added.
        if (!CityList.Contains(cityID))
            CityList.Add(cityID);
    }

    public int GetCityAtIndex(int index)
    {
        // An index outside the list throws ArgumentOutOfRangeException.
        return CityList[index];
    }

    public int GetFirstCityID()
    {
        return CityList.Count > 0 ? CityList[0] : 0;
    }

    public int getCapturedCount()
    {
        int count = 0;
        foreach (int cityID in CityList)
        {
            CityBalance city = BalanceController.Instance.GetCityBalance(cityID);
            if (city != null && city.Captured > 0)
                count++;
        }
        return count;
    }

    // Returns the buildings built on the island; maxCount gets how many its cities can hold.
    public int getBuildingsCount(ref int maxCount)
    {
        int built = 0;
        // maxCount is reset here, so the caller's value is replaced rather than added to; cities
        // missing from the balance data count toward neither total.
        maxCount = 0;
        foreach (int cityID in CityList)
        {
            CityBalance city = BalanceController.Instance.GetCityBalance(cityID);
            if (city == null) continue;
            built += city.buildingsInCity.Count;
            maxCount += city.MaxBuildingsCount;
        }
        return built;
    }
}
