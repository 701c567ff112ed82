/*
 * Holds the player's profile state (currencies, progress counters, owned units, magic, science
 * upgrades and the tournament defence roster), mostly in static fields that the whole program
 * shares, with the component itself reachable through Instance, which Awake sets. Unit queries
 * walk UserUnits and look up per-type balance data through BalanceController. Removal methods ask
 * ServerController to remove units, and RemoveUnitByUnitID records each removed entry in
 * UnitsPendingRemoval so that RemoveWastedUnits can issue removals for that batch later.
 * CalculateDefUnits condenses the tournament defence units into a per-type list, sorted largest
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Player : MonoBehaviour
{
    #region Info
    public static string CountryCode = string.Empty;
    public static int IslandID = 1;
    public static string _Name = string.Empty;
    public static bool isStorylineWait = false;
    #endregion

    #region Units
    /// <summary>
    /// Keyed by the per-user unit entry ID, not the unit type; unitID inside each value names the
    /// type used for balance lookups.
    /// </summary>
    public static Dictionary<int, Player.UserUnitInfo> UserUnits =
        new Dictionary<int, Player.UserUnitInfo>();

    public static Dictionary<int, int> TypedUserUnits =  
        new Dictionary<int, int>();


    public class UserUnitInfo
    {
        public int unitID;
        public int unitTimestamp;
        public int DynamicID;
        public bool unitIsHired;
        public Vector3 UnitPosition;
        public int SpawnOrder;
    }

    /// <summary>
    /// Instance fields, unlike the static collections, so each Player component keeps its own
    /// removal bookkeeping.
    /// </summary>
    public Dictionary<int, UserUnitInfo> UnitsPendingRemoval =
        new Dictionary<int, UserUnitInfo>();

    public Dictionary<int, UserUnitInfo> RemovedUnits =
        new Dictionary<int, UserUnitInfo>();


    public static Dictionary<int, UserUnitInfo> PremiumUnits =
        new Dictionary<int, UserUnitInfo>();

    public static Dictionary<int, UserUnitInfo> UserTournamentDefenceUnits =
         new Dictionary<int, UserUnitInfo>();

    public Dictionary<int, UnitUpgrade> UpgradesList = new Dictionary<int, UnitUpgrade>();
    #endregion

    #region Magic
    public Dictionary<int, Magic> PlayerMagic =
        new Dictionary<int, Magic>();
    #endregion

    #region Science
    public static Dictionary<int, int> PlayerCommonScienceUpgrades = new Dictionary<int, int>();
    public static Dictionary<int, int> PlayerWarScienceUpgrades = new Dictionary<int, int>();
    #endregion

    public static Player Instance;
    public static int DonateCurrency;
    public static int Provision;
    public static int Gold;
    public static int Glory;
    public static int MagicDust;
    public static int QuestPoints;
    public static int Exp;
    public static int Level;
    public static int LastTaxTime;
    public static int LastLogin;
    public static int LeagueID;
    public static int CommandPoints;
    public static int TournamentPoints;
    public static int Def_TournamentPoints;
    public static int ClanLeaveTime;
    public int currentStorylineStepID;
    public static int LastQuestPointTime;
    public static RushInfo rushInfo;

    public static int expeditionLevel;
    public static int expeditionExp;

    /// <summary>
    /// Instance must be assigned here before other code reads Player.Instance, and rushInfo is
    /// recreated each time a Player wakes.
    /// </summary>
    void Awake()
    {
        Instance = this;
        rushInfo = new RushInfo();
    }

    public static void ClearPremiumUnits()
    {
        PremiumUnits.Clear();
    }
    /// <summary>
    /// Duplicate IDs are ignored, so the first info added for an ID is kept until ClearPremiumUnits
    /// or CleanProfile empties the dictionary.
    /// </summary>
    public static void AddPremiumUnit(int ID, UserUnitInfo info)
    {
        if( !PremiumUnits.ContainsKey(ID))
            PremiumUnits.Add(ID, info);
    }

    public int GetReadyUnitCount()
    {
        int count = 0;

        foreach(var unit in UserUnits)
        {
            if(unit.Value.unitIsHired)
                count ++;
        }

        return count;
    }

    /// <summary>
    /// Sums command_points over hired units only, for example two hired units costing 3 and 5 plus
    /// one unhired unit give 8; GetArmyCost below counts every unit.
    /// </summary>
    public int GetReadyArmyCost()
    {
        int cost = 0;

        foreach (var unit in UserUnits)
        {
            if (unit.Value.unitIsHired)
            {
                var unitID = unit.Value.unitID;
                var unitInfo = BalanceController.Instance.GetUnitInfo(unitID);
                var unitCost = unitInfo.command_points;
                cost += unitCost;
            }
        }
        return cost;
    }

    public int GetArmyCost()
    {
        int cost = 0;

        foreach (var unit in UserUnits)
        {
            var unitID = unit.Value.unitID;
            var unitInfo = BalanceController.Instance.GetUnitInfo(unitID);
            var unitCost = unitInfo.command_points;
            cost += unitCost;
        }
        return cost;
    }


    public void RemoveAllUnits()
    {
        foreach (var unit in UserUnits)
        {
            var userUnitID = unit.Key;
            ServerController.Instance.removeUnit(userUnitID);
        }
    }

    /// <summary>
    /// Stops after the first matching entry, so one call removes at most one unit of the given
    /// type, and entries already pending removal are skipped.
    /// </summary>
    public void RemoveUnitByUnitID(int ID)
    {
        foreach (var unit in UserUnits)
        {
            if(UnitsPendingRemoval.ContainsKey(unit.Key))
                continue;

            if (unit.Value.unitID == ID)
            {
                var userUnitID = unit.Key;
                ServerController.Instance.removeUnit(userUnitID);

                // Returning right after this removal keeps the foreach from advancing over the
                // modified dictionary.
                UserUnits.Remove(userUnitID);
                UnitsPendingRemoval.Add(unit.Key, unit.Value);

                return;
            }
        }
    }

    /// <summary>
    /// Sends each pending entry's DynamicID to the server and drops its key from UserUnits.
    /// </summary>
    public void RemoveWastedUnits() 
    {
        foreach (var unit in UnitsPendingRemoval)
        {
            ServerController.Instance.removeUnit(unit.Value.DynamicID);

            UserUnits.Remove(unit.Key);
        }
    }

    /// <summary>
    /// Returns null for an unknown entry ID, so callers must check before use.
    /// </summary>
    public UserUnitInfo GetUnit(int ID)
    {
        if(UserUnits.ContainsKey(ID))
            return UserUnits[ID];
        return null;
    }

    /// <summary>
    /// Only the first upgrade seen for a unit type is stored; it also writes the level into the
    /// shared balance unit info, so later GetUnitInfo calls report the upgraded level.
    /// </summary>
    public void AddUpgrade(UnitUpgrade upgrade)
    {
        if (!UpgradesList.ContainsKey(upgrade.UnitID))
        {
            UpgradesList.Add(upgrade.UnitID, upgrade);
            var unitInfo = BalanceController.Instance.GetUnitInfo(upgrade.UnitID);
            unitInfo.level = upgrade.UnitLevel;
        }
    }

    /// <summary>
    /// Unit types with no recorded upgrade count as level 1.
    /// </summary>
    public int GetUnitLevel(int unit_id)
    {
        if (UpgradesList.ContainsKey(unit_id))
            return UpgradesList[unit_id].UnitLevel;
        return 1;
    }

    /// <summary>
    /// Unlike AddPremiumUnit, a repeated ID replaces the stored magic.
    /// </summary>
    public void AddMagic( Magic magic )
    {
        if(!PlayerMagic.ContainsKey(magic.ID))
          PlayerMagic.Add(magic.ID, magic);
        else
            PlayerMagic[magic.ID] = magic;
    }

    public Magic GetMagicByID(int ID )
    {
        if(PlayerMagic.ContainsKey(ID))
            return PlayerMagic[ID];

        return null;
    }

    public bool HasAmountOfMagicDust(int Amount)
    {
        return MagicDust >= Amount;
    }

    public void CleanUpgrades()
    {
        UpgradesList.Clear();
    }

    /// <summary>
    /// Never below BalanceController.PVPCommandPoints: with 40 defence points and a minimum of 50
    /// it returns 50, with 70 it returns 70.
    /// </summary>
    public int MaxDefPoints
    {
        get
        {
            if(Def_TournamentPoints < BalanceController.PVPCommandPoints)
                 return BalanceController.PVPCommandPoints;
            else return Def_TournamentPoints;
        }
    }

    /// <summary>
    /// Clears only the owned and premium units; other static state such as currencies and science
    /// upgrades is left as is.
    /// </summary>
    public void CleanProfile()
    {
        if(UserUnits.Count > 0)
            UserUnits.Clear();
        if(PremiumUnits.Count > 0)
            PremiumUnits.Clear();
    }

    public bool DoesPlayerHaveMagic(int ID)
    {
        return PlayerMagic.ContainsKey(ID);
    }

    #region Tournament Defence

    public class UnitMainInfo
    {
        public int UnitID;
        public int Count;
        public int Level;
    }

    public Dictionary<int, int> DefTypeCounters = new Dictionary<int, int>();
    public List<UnitMainInfo> DefSortedList = new List<UnitMainInfo>();

    public UnitComparer DefUnitComparer = new UnitComparer();
    /// <summary>
    /// Parameters are taken in swapped order (u2 first), which makes List.Sort order by Count
    /// descending, then Level descending: comparing a Count 3 entry with a Count 5 entry returns 1,
    /// so the Count 5 entry comes first.
    /// </summary>
    public class UnitComparer : IComparer<UnitMainInfo>
    {
        public int Compare(UnitMainInfo u2, UnitMainInfo u1)
        {
            if (u1.Count > u2.Count)
                return 1;
            else if (u1.Count < u2.Count)
                return -1;
            else
            {
                if (u1.Level > u2.Level)
                    return 1;
                else if (u1.Level < u2.Level)
                    return -1;
                else return 0;
            }
        }
    }

    /// <summary>
    /// Rebuilds both collections from scratch on every call, so earlier results are discarded
    /// rather than accumulated.
    /// </summary>
    public void CalculateDefUnits()
    {
        DefTypeCounters = new Dictionary<int, int>();
        DefSortedList = new List<UnitMainInfo>();

        foreach (var unit in UserTournamentDefenceUnits)
        {
            // Unit types that BalanceController reports as unusable are left out of the counts.
            if (BalanceController.Instance.IsUnitUsable(unit.Value.unitID))
            { 
                var unitInfo = BalanceController.Instance.GetUnitInfo(unit.Value.unitID);
                if (!DefTypeCounters.ContainsKey(unit.Value.unitID))
                {
                    DefTypeCounters.Add(unit.Value.unitID, 1);
                }
                else
                {
                    DefTypeCounters[unit.Value.unitID]++;
                }
            }
        }

        foreach (var count in DefTypeCounters)
        {
            var info = new UnitMainInfo();
            var unit = BalanceController.Instance.GetUnitInfo(count.Key);

            // Types with no balance info are dropped from the sorted list even though they were
            // counted.
            if (unit!= null)
            {
                info.UnitID = count.Key;
                // Count is the total number of soldiers, not squads: three defence entries of a
                // type with squad_units_count 4 give 12.
                info.Count = count.Value * unit.squad_units_count;
                info.Level = unit.level;
                DefSortedList.Add(info);
            }
        }
        DefSortedList.Sort(DefUnitComparer);
    }
    #endregion
}
