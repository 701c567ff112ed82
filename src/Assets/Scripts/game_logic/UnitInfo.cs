/*
 * A unit type with base stats and per-level extras. The total getters take the extras of the
 * current level from GetUnitLevel and add them to the base value. A unit with no level rows keeps
 * its base stats.
 */
using System.Collections.Generic;

public class UnitInfo
{
    /// <summary>
    /// Stat extras for one unit level; they are added to the base values, not used in their place.
    /// </summary>
    public class UnitLevelInfo
    {
        public int UnitID;
        public int Level;
        public int health;
        public int damage_melee;
        public int armor_melee;
        public int damage_range;
        public int armor_range;
        public int create_condition_id;
        public int upgrade_condition_id;
        public int expeditionValue;
    }

    public int ID;
    public int unitType;
    public string _Name;
    public int unlock_condition_id;
    public int create_condition_id;
    public int squad_units_count;
    public int command_points;
    public int def_command_points;

    public int health;
    public int damage_melee;
    public int armor_melee;
    public int armor_range;
    public int damage_range;
    public float attack_range;
    public int range_attack_chance;
    public int ammunition;
    public int recharge_time;
    public int shoot_delay;
    public int moving_speed;
    public int reaction_range;

    /// <summary>
    /// The player's level of this unit (set from the unit upgrades).
    /// </summary>
    public int level = 1;
    public List<UnitLevelInfo> levelsList = new List<UnitLevelInfo>();

    /// <summary>
    /// Per-level stats; a level past either end gives the first or the last level, null if the unit has no levels.
    /// </summary>
    public UnitLevelInfo GetUnitLevel(int unitLevel)
    {
        // Tracks the lowest and highest levels seen while searching for an exact match, because
        // the rows need not be sorted.
        UnitLevelInfo first = null;
        UnitLevelInfo last = null;
        foreach (UnitLevelInfo info in levelsList)
        {
            if (info.Level == unitLevel)
            {
                return info;
            }
            if (first == null || info.Level < first.Level)
            {
                first = info;
            }
            if (last == null || info.Level > last.Level)
            {
                last = info;
            }
        }
        // Above the top level the top row is used; below the bottom level, or in a gap between
        // levels, the lowest row is used. E.g. with levels 1, 2 and 4, asking for 5 gives 4 and
        // asking for 3 gives 1.
        if (last != null && unitLevel > last.Level)
        {
            return last;
        }
        return first;
    }

    public bool IsLastLevel()
    {
        foreach (UnitLevelInfo info in levelsList)
        {
            // Also returns true when the unit has no level rows.
            if (info.Level > level)
            {
                return false;
            }
        }
        return true;
    }

    public int GetTotalHealth()
    {
        UnitLevelInfo info = GetUnitLevel(level);
        // E.g. a base health of 100 and a level row with health 20 give 120.
        return health + (info != null ? info.health : 0);
    }

    public int GetTotalDamageMelee()
    {
        UnitLevelInfo info = GetUnitLevel(level);
        return damage_melee + (info != null ? info.damage_melee : 0);
    }

    public int GetTotalDamageRange()
    {
        UnitLevelInfo info = GetUnitLevel(level);
        return damage_range + (info != null ? info.damage_range : 0);
    }

    public int GetTotalArmorMelee()
    {
        UnitLevelInfo info = GetUnitLevel(level);
        return armor_melee + (info != null ? info.armor_melee : 0);
    }

    public int GetTotalArmorRange()
    {
        UnitLevelInfo info = GetUnitLevel(level);
        return armor_range + (info != null ? info.armor_range : 0);
    }
}
