/*
 * Serializable unit stat row with an id, a name and a description.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class UnitStat
    {
        public int id;
        public string name;
        public string description;
    }
}
