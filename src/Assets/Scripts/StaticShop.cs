/*
 * Serializable shop rows: InappPackage adds a price and magic dust to the fields of BuyDataBase,
 * InappStock is an offer with a time_length, currencies, hourly taxes and units, and DailyBonus
 * pairs a reward with a cooldown.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class InappPackage : BuyDataBase
    {
        public int price;
        public int magic_dust;
    }

    [Serializable]
    public class InappStock
    {
        public int id;
        public string name;
        public int price;
        public int time_length;
        public int gold;
        public int gold_tax_hour;
        public int gems;
        public int gems_tax_hour;
        public int donate_currency;
        public int magic_dust;
        public int unit_count;
    }

    [Serializable]
    public class DailyBonus
    {
        public int id;
        public int reward_id;
        public int cooldown;
    }
}
