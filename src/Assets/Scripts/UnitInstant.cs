/*
 * Serializable row with an id, a range from time_from to time_to, and a donate currency amount.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class UnitInstant
    {
        public int id;
        public int time_from;
        public int time_to;
        public int donate_currency;
    }
}
