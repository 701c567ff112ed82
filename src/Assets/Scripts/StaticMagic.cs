/*
 * Serializable magic data: each Magic holds its upgrades, each MagicUpgrade holds its bonuses, and
 * MagicStat names a stat. Child rows carry their parent's id (magic_id, magic_level_id), and a
 * bonus refers to a stat by stat_id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class Magic
    {
        public int id;
        public string name;
        public string description_1;
        public MagicUpgrade[] upgrades;
    }

    [Serializable]
    public class MagicUpgrade
    {
        public int id;
        public int level_id;
        public int magic_id;
        public int activation_cost;
        public float area_radius;
        public float duration;
        public int triggering_count;
        public int upgrade_condition_id;
        public MagicUpgradeBonus[] bonus;
    }

    [Serializable]
    public class MagicUpgradeBonus
    {
        public int id;
        public int magic_level_id;
        public int stat_id;
        public int stat_value;
    }

    [Serializable]
    public class MagicStat
    {
        public int id;
        public string name;
    }
}
