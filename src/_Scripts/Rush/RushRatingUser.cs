using System;

// Row of the raid leaderboards (user_leaderboard_rush_week / _total / _rating).
[Serializable]
public class RushRatingUser
{
    public int id;
    public string name;
    public int level;
    public int rush_gold_grabbed_week;
    public int rush_gold_grabbed_total;
    public int rush_attacker_rating;

    // The value the leaderboard of ServerController.RushRating(ratingType) is ordered by.
    public int GetValue(int ratingType)
    {
        // Any ratingType other than 0 or 1, negative ones included, gives the attacker rating.
        if (ratingType == 0) return rush_gold_grabbed_week;
        if (ratingType == 1) return rush_gold_grabbed_total;
        return rush_attacker_rating;
    }
}
