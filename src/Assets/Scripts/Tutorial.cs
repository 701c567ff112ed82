/*
 * Serializable tutorial row: a condition step id, and the experience, gems, gold, donate currency
 * and reward id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class Tutorial
    {
        public int id;
        public int condition_step_id;
        public int reward_exp;
        public int reward_gems;
        public int reward_gold;
        public int reward_donate_currency;
        public int reward_id;
    }
}
