/*
 * Serializable clan level rows: an exp_limit, member and co-leader counts, and float rewards;
 * ClanCountries declares no fields.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class ClanLevel
    {
        public int id;
        public int exp_limit;
        public int members_count;
        public int coleader_count;
        public float reward_training_points;
        public float reward_quest_points_limit;
        /// <summary>
        /// The income bonus is kept apart for leader, co-leader and member.
        /// </summary>
        public float reward_income_bonus_leader;
        public float reward_income_bonus_coleader;
        public float reward_income_bonus_member;
    }

    // Countries are hard-coded in StaticData.ParseCountries; the rows are not read.
    [Serializable]
    public class ClanCountries
    {
    }
}
