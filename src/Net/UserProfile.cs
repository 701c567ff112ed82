/*
 * Holds one other player's data as plain fields that are filled from outside. Units are kept in a
 * dictionary keyed by each unit's DynamicID, and upgrades in one keyed by static unit id. Adding
 * an entry with an existing key replaces the earlier one. Clear empties only the units, so
 * upgrades stay until they are replaced.
 */
using System.Collections.Generic;

/// <summary>
/// Another player's profile (the current enemy, a clan member): the instance form of Player's fields.
/// </summary>
public class UserProfile
{
    public int ID;
    public int AndroidID;
    public string _Name = string.Empty;
    public string CountryCode = string.Empty;
    public int Level;
    public int Exp;
    public int Gold;
    public int Crystals;
    public int DonateCurrency;
    public int MagicDust;
    public int QuestPoints;
    public int Glory;
    public int LeagueID;
    public int TournamentPoints;
    public int CommandPoints;
    public int DefCommandPoints;
    public int IslandID;
    public int ClanLeaveTime;

    public ClanInfo CurrentClan;
    public ClanMember ClanMemberModel;

    public Dictionary<int, Player.UserUnitInfo> UserUnits = new Dictionary<int, Player.UserUnitInfo>();
    public Dictionary<int, UnitUpgrade> UpgradesList = new Dictionary<int, UnitUpgrade>();

    public string GetName()
    {
        // With no name set, the numeric ID is shown instead; a set name goes through
        // TextController.ApplyRTL.
        return string.IsNullOrEmpty(_Name) ? ID.ToString() : TextController.ApplyRTL(_Name);
    }

    public int GetUnitsCount()
    {
        return UserUnits.Count;
    }

    public void AddUnit(Player.UserUnitInfo unit)
    {
        UserUnits[unit.DynamicID] = unit;
    }

    public void AddUpgrade(UnitUpgrade upgrade)
    {
        UpgradesList[upgrade.UnitID] = upgrade;
    }

    public int GetUnitLevel(int unitID)
    {
        UnitUpgrade upgrade;
        // A unit with no upgrade entry counts as level 1, so an empty UpgradesList gives level 1
        // for every unit.
        return UpgradesList.TryGetValue(unitID, out upgrade) ? upgrade.UnitLevel : 1;
    }

    /// <summary>Forgets the units (before the enemy's army is parsed again).</summary>
    public void Clear()
    {
        UserUnits.Clear();
    }
}
