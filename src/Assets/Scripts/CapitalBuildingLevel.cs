/*
 * Serializable records for one level of a capital building: five build condition ids and the
 * level's stat rows.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class CapitalBuildingLevel
    {
        public int id;
        public int capital_building_id;
        public int capital_building_level;
        public int build_condition_1_id;
        public int build_condition_2_id;
        public int build_condition_3_id;
        public int build_condition_4_id;
        public int build_condition_5_id;
        /// <summary>
        /// Stat rows of this level; each row holds a capital_building_level_id, a
        /// capital_building_stat_id and an int value.
        /// </summary>
        public CapitalBuildingLevelStat[] stats;
    }

    [Serializable]
    public class CapitalBuildingLevelStat
    {
        public int id;
        public int capital_building_level_id;
        public int capital_building_stat_id;
        public int value;
    }
}
