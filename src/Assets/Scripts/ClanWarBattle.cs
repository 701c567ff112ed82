/*
 * Serializable clan war rows: ClanWarBattle is set by diff_place, and ClanWarReward by a range of
 * places.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class ClanWarBattle
    {
        public int id;
        public int diff_place;
        public int win_personal_clan_rating;
        public int win_reward_id;
        public int lose_reward_id;
        public int lose_personal_clan_rating;
    }

    [Serializable]
    public class ClanWarReward
    {
        public int id;
        /// <summary>
        /// place_from and place_to give the range; each row has its own win and lose rating and
        /// reward ids.
        /// </summary>
        public int place_from;
        public int place_to;
        public int lose_clan_rating;
        public int lose_reward_id;
        public int win_clan_rating;
        public int win_reward_id;
    }
}
