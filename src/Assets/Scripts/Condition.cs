/*
 * Serializable requirement row: a time, amounts of gold, gems, magic dust, quest points and donate
 * currency, a user level, a capital building and its level, science ids, and a mission with its
 * points.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class Condition
    {
        public int id;
        public int time;
        public int gold;
        public int gems;
        public int magic_dust;
        public int quest_point;
        public int donate_currency;
        public int user_level;
        public int capital_building_id;
        public int capital_building_level;
        public int science_unit_id;
        public int science_common_id;
        public int mission_id;
        public int mission_points;
    }
}
