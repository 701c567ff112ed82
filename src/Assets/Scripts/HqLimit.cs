/*
 * Serializable row: the buildings_amount of one capital building at an hq_level.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class HqLimit
    {
        public int id;
        public int hq_level;
        public int capital_building_id;
        public int buildings_amount;
    }
}
