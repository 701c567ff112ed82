/*
 * Serializable science trees of two kinds: common sciences, and war sciences bound to a unit type.
 * Each science holds an array of upgrades, each upgrade has unlock and upgrade condition ids and
 * an array of bonuses, and each bonus pairs a bonus_id with a float value. Only the common
 * branch's rows carry their parent's id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class ScienceCommon
    {
        public int id;
        public string name;
        public string description;
        public ScienceCommonUpgrade[] upgrades;
    }

    [Serializable]
    public class ScienceCommonUpgrade
    {
        public int id;
        public int science_common_id;
        public int unlock_condition_id;
        public int upgrade_condition_id;
        public ScienceCommonUpgradeBonus[] bonus;
    }

    [Serializable]
    public class ScienceCommonUpgradeBonus
    {
        public int id;
        public int bonus_id;
        public int science_common_upgrade_id;
        public float value;
    }

    [Serializable]
    public class ScienceWar
    {
        public int id;
        public int unit_type_id;
        public string name;
        public string description;
        public ScienceWarUpgrade[] upgrades;
    }

    [Serializable]
    public class ScienceWarUpgrade
    {
        public int id;
        public int unlock_condition_id;
        public int upgrade_condition_id;
        public ScienceWarUpgradeBonus[] bonus;
    }

    [Serializable]
    public class ScienceWarUpgradeBonus
    {
        public int id;
        public int bonus_id;
        public float value;
    }
}
