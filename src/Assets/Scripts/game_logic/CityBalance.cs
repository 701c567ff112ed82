/*
 * Holds one city's balance values and its live state: capture, attack and built buildings. Setting
 * the type through setType recomputes how many building types fit this city. Buildings arrive
 * through AddBuilding, keyed by DynamicID, and getRewardAmount sums the tax bonuses of the capture
 * reward and of each building.
 */
using System.Collections.Generic;

public class CityBalance
{
    public int ID;
    public int IslandID;
    public string _Name;
    public string _Desc;
    public int Type;
    public int ConditionCityID;
    public int CaptureConditionID;
    public int CaptureRewardID;
    public int MaxCommandPoints;
    public int DefStartCommandPoints;

    public int DynamicID;
    public int Captured;
    public int UnderAttack;
    public int CaptureTime;

    public int MaxBuildingsCount;
    public List<CityBuilding> buildingsInCity = new List<CityBuilding>();

    /// <summary>
    /// Set the type through this method rather than through the field, so MaxBuildingsCount stays
    /// in step with the type.
    /// </summary>
    public void setType(int type)
    {
        Type = type;
        MaxBuildingsCount = DefinePossibleBuildings().Count;
    }

    // City buildings whose city type range holds this city's type.
    public List<BuildingInfo> DefinePossibleBuildings()
    {
        List<BuildingInfo> list = new List<BuildingInfo>();
        foreach (BuildingInfo info in BalanceController.Instance.BuildingList.Values)
        {
            // Both bounds are inclusive; a row from 2 to 4 fits types 2, 3 and 4.
            if (Type >= info.ConditionIdFrom && Type <= info.ConditionIdTo)
                list.Add(info);
        }
        return list;
    }

    public void AddBuilding(CityBuilding building)
    {
        // A building whose DynamicID is already stored replaces the old entry, so repeated updates
        // do not duplicate it.
        for (int i = 0; i < buildingsInCity.Count; i++)
        {
            if (buildingsInCity[i].DynamicID == building.DynamicID)
            {
                buildingsInCity[i] = building;
                return;
            }
        }
        buildingsInCity.Add(building);
    }

    // Hourly tax of the city: its capture reward's bonus plus its buildings' bonuses.
    public void getRewardAmount(ref int provision, ref int gold)
    {
        // Adds to the caller's totals rather than resetting them, so one pair of counters can sum
        // over many cities.
        BalanceController bc = BalanceController.Instance;
        RewardInfo reward = bc.getRewardInfo(CaptureRewardID);
        if (reward != null)
        {
            provision += reward.TaxBonusCrystal;
            gold += reward.TaxBonusGold;
        }
        foreach (CityBuilding building in buildingsInCity)
        {
            BuildingInfo info = bc.GetBuilding(building.BuildingType);
            // A building with an unknown type or a missing reward adds nothing.
            if (info == null) continue;
            RewardInfo buildReward = bc.getRewardInfo(info.RewardID);
            if (buildReward == null) continue;
            provision += buildReward.TaxBonusCrystal;
            gold += buildReward.TaxBonusGold;
        }
    }
}
