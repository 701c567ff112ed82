/*
 * Serializable unit row with a unit type, name, stats and a creation condition.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class StaticUnitDonate
    {
        public int id;
        public int unit_type_id;
        public string name;
        public StatUnit[] stats;
        public int create_condition_id;
    }
}
