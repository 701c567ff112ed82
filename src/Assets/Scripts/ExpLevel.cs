/*
 * Serializable experience level row: the level's total_exp and its three rewards.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class ExpLevel
    {
        public int id;
        public int level;
        public int total_exp;
        public int reward_gold;
        public int reward_gems;
        public int reward_donate_currency;
    }
}
