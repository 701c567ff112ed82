/*
 * Serializable unit data: a StaticUnit holds squad size, command point values, its stats and an
 * array of UnitLevel rows. Each level gives health, melee and ranged damage and armor, and
 * condition ids for creating and upgrading. StatUnit is a bare value.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class StaticUnit
    {
        public int id;
        public int unit_type_id;
        public string name;
        public int unlock_condition_id;
        public int squad_units_count;
        public int command_points;
        public int def_command_points;
        public StatUnit[] stats;
        public UnitLevel[] levels;
    }

    [Serializable]
    public class StatUnit
    {
        public int value;
    }

    [Serializable]
    public class UnitLevel
    {
        public int unit_id;
        public int level;
        public int health;
        public int damage_melee;
        public int armor_melee;
        public int damage_range;
        public int armor_range;
        public int create_condition_id;
        public int upgrade_condition_id;
        public int expedition_value;
    }
}
