/*
 * Serializable league row: a rating band from min_rating to max_rating, its name and description,
 * and the donate currency and gem amounts for tournament places 1, 2, 3, other places, and each
 * fight won or lost.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class League
    {
        public int id;
        public int min_rating;
        public int max_rating;
        public string name;
        public string description;
        public int tourn_win_1_donate_currency;
        public int tourn_win_1_gems;
        public int tourn_win_2_donate_currency;
        public int tourn_win_2_gems;
        public int tourn_win_3_donate_currency;
        public int tourn_win_3_gems;
        public int tourn_win_other_donate_currency;
        public int tourn_win_other_gems;
        public int tourn_fight_win_donate_currency;
        public int tourn_fight_win_gems;
        public int tourn_fight_lose_donate_currency;
        public int tourn_fight_lose_gems;
    }
}
