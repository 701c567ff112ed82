/*
 * Serializable builder record: its id, working_time and price_donate_currency.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class CapitalBuilder
    {
        public int id;
        public int working_time;
        public int price_donate_currency;
    }
}
