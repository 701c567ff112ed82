/*
 * Serializable row of reward amounts holding only ints; gold and gems each have a single value
 * plus a min and max pair.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class Reward
    {
        public int id;
        public int gold;
        public int gems;
        public int gems_min;
        public int gems_max;
        public int gold_min;
        public int gold_max;
        public int donate_currency;
        public int exp;
        public int magic_point;
        public int mission_point;
        public int quest_point;
        public int tax_gems_bonus;
        public int tax_gold_bonus;
        public int unit_count;
        public int expedition_exp;
    }
}
