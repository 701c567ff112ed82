/*
 * Holds one capital building type with its per-level rows and its town hall limit rows. It answers
 * questions that mix these rows with live state: the town hall level from CapitalController and
 * build conditions from BalanceController. The limit rows decide how many copies may stand and
 * which town hall level unlocks another copy. The build conditions in the level rows decide which
 * town hall level each building level needs. Both lists are filled through the Add methods and
 * scanned linearly, and no sorting is assumed.
 */
using System.Collections.Generic;

public class CapitalBuildingInfo
{
    public int ID;
    public string _Name;
    public string _Description;
    public int IsDefault;
    public int Type;
    public List<CapitalBuildingLevel> Levels = new List<CapitalBuildingLevel>();
    public List<BuildingLimit> Limits = new List<BuildingLimit>();

    public void AddLevelInfo(CapitalBuildingLevel level)
    {
        Levels.Add(level);
    }

    public void AddBuildingLimit(BuildingLimit limit)
    {
        Limits.Add(limit);
    }

    public CapitalBuildingLevel GetLevelInfo(int level)
    {
        foreach (CapitalBuildingLevel info in Levels)
        {
            if (info.Level == level)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// How many buildings of this type the current town hall level allows.
    /// </summary>
    public int GetCurrentBuildingLimit()
    {
        CapitalBuilding townHall = CapitalController.Instance.GetBuilding(BuildingTypes.TOWNHALL);
        // Without a town hall the level counts as 0, so only limit rows at level 0 or below can
        // apply.
        int townHallLevel = townHall != null ? townHall.Level : 0;

        int amount = 0;
        // Picks the row with the highest town hall level that is not above the current one; e.g.
        // rows at 1 (2 buildings) and 3 (4 buildings) with town hall 2 give 2. If no row matches,
        // the result is 0.
        int bestLevel = -1;
        foreach (BuildingLimit limit in Limits)
        {
            if (limit.TownhallLevel <= townHallLevel && limit.TownhallLevel > bestLevel)
            {
                bestLevel = limit.TownhallLevel;
                amount = limit.BuildingAmount;
            }
        }
        return amount;
    }

    /// <summary>
    /// Town hall level that allows more than buildingCount buildings of this type.
    /// </summary>
    public int GetCityHallCondition(int buildingCount)
    {
        int needLevel = 0;
        int maxLevel = 0;
        foreach (BuildingLimit limit in Limits)
        {
            if (limit.TownhallLevel > maxLevel)
            {
                maxLevel = limit.TownhallLevel;
            }
            // Keeps the lowest town hall level whose limit exceeds buildingCount; 0 means none
            // found yet.
            if (limit.BuildingAmount > buildingCount && (needLevel == 0 || limit.TownhallLevel < needLevel))
            {
                needLevel = limit.TownhallLevel;
            }
        }
        // When no row allows more than buildingCount, the highest town hall level in the table is
        // returned instead.
        return needLevel > 0 ? needLevel : maxLevel;
    }

    /// <summary>
    /// Town hall level that the build conditions of the given level ask for (0 if none).
    /// </summary>
    public int GetCityHallNeededLevel(int level)
    {
        CapitalBuildingLevel levelInfo = GetLevelInfo(level);
        if (levelInfo == null)
        {
            return 0;
        }

        int needLevel = 0;
        foreach (int conditionID in levelInfo.BuildConditionID)
        {
            // Empty slots of the fixed-size condition array hold 0 and are skipped without a
            // lookup.
            if (conditionID <= 0)
            {
                continue;
            }
            ConditionInfo condition = BalanceController.Instance.getConditionInfo(conditionID);
            // Only conditions on the town hall count, and the highest such level wins.
            if (condition != null && condition.CapitalBuildingID == BuildingTypes.TOWNHALL && condition.CapitalBuildingLevel > needLevel)
            {
                needLevel = condition.CapitalBuildingLevel;
            }
        }
        return needLevel;
    }

    /// <summary>
    /// Highest level of this building that a town hall of the given level allows.
    /// </summary>
    public int GetMaxLevelWithTownHall(int townHallLevel)
    {
        int maxLevel = 0;
        foreach (CapitalBuildingLevel info in Levels)
        {
            // Levels whose town hall need is above townHallLevel are skipped; 0 comes back if no
            // level fits.
            if (info.Level > maxLevel && GetCityHallNeededLevel(info.Level) <= townHallLevel)
            {
                maxLevel = info.Level;
            }
        }
        return maxLevel;
    }
}
