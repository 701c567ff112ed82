/*
 * Serializable tax row: a float koeff with an hour_from and hour_to range.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class CityTax
    {
        public int id;
        public float koeff;
        public int hour_from;
        public int hour_to;
    }
}
