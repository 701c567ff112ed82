// Stand-in for the War Spirit game server: raids (the search for another player to raid, its price and cooldown, the
// raid's gold and ratings, the history of raids) and the raid leaderboards.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        public int RushAttackerRating, RushDefenderRating, RushBattlesWon, RushBattlesLoose, RushGoldTotal, RushGoldWeek;
        /// <summary>The time of the last search (its cooldown runs from there), the week of RushGoldWeek.</summary>
        public long RushCooldown, RushWeek;
        /// <summary>The opponent found (0: none), the gold his raid can take, the attacker rating won for 0–3 stars, the raiding army.</summary>
        public int RushOpponent, RushGold;
        public int[] RushReputation = new int[4];
        public JsonArray RushArmy = new JsonArray();

        /// <summary>The gold taken in raids this week (seconds since 1970 / a week's seconds).</summary>
        public int GoldThisWeek() => RushWeek == Server.Now / 604800 ? RushGoldWeek : 0;
    }

    public partial class Server
    {
        readonly List<JsonObject> raids = new List<JsonObject>();

        void AddRushCommands(Dictionary<string, Func<User, NameValueCollection, JsonObject>> list)
        {
            list["rush_list"] = (u, f) => new JsonObject { ["user_model"] = u.Model(), ["rush_list"] = RushList(u) };
            list["rush_search"] = (u, f) => RushSearch(u, false);
            list["rush_research"] = (u, f) => RushSearch(u, true);
            list["rush_fight_revenge"] = RushRevenge;
            list["rush_fight_finish"] = RushFinish;
            list["user_leaderboard_rush_week"] = (u, f) => RushLeaderboard(u, p => p.GoldThisWeek());
            list["user_leaderboard_rush_total"] = (u, f) => RushLeaderboard(u, p => p.RushGoldTotal);
            list["user_leaderboard_rush_rating"] = (u, f) => RushLeaderboard(u, p => p.RushAttackerRating);
        }

        /// <summary>The raid balance of the player's level.</summary>
        JsonNode RushBalance(User user)
        {
            var rows = Static["rush"].AsArray();
            return rows[Math.Min(user.Level, rows.Count) - 1];
        }

        /// <summary>The player's raids as attacker and as defender, each with the other player's name and level.</summary>
        JsonObject RushList(User user)
        {
            JsonArray Side(string self, string other) => new JsonArray(raids.Where(r => (int)r[self] == user.Id).Select(r =>
            {
                var row = (JsonObject)r.DeepClone();
                User opponent = users[(int)r[other]];
                row["opponent_name"] = opponent.Name;
                row["opponent_level"] = opponent.Level;
                return (JsonNode)row;
            }).ToArray());
            return new JsonObject { ["attacks"] = Side("attacker_id", "defender_id"), ["defends"] = Side("defender_id", "attacker_id") };
        }

        /// <summary>
        /// A search: after the cooldown for the level's gold (another opponent for the change price), during it for the
        /// crystals of a cooldown reset (research); the cooldown starts again. The opponent is the next other player of
        /// at most the level's opponent level.
        /// </summary>
        JsonObject RushSearch(User user, bool research)
        {
            var balance = RushBalance(user);
            bool cooldown = Now < user.RushCooldown + (int)balance["condition_time_search"];
            if (cooldown != research)
                return Error(501, research ? "no cooldown to reset" : "search cooldown");
            int price = research ? (int)Constant("RUSH_SEARCH_COOLDOWN_RESET_DONATE_CURRENCY_PRICE")
                : (int)balance[user.RushOpponent > 0 ? "condition_gold_change" : "condition_gold_search"];
            if ((research ? user.DonateCurrency : user.Gold) < price)
                return Error(502, "not enough resources");
            var candidates = users.Values.Where(u => u != user && u.Level <= (int)balance["max_opponent_level"]).OrderBy(u => u.Id).ToList();
            if (candidates.Count == 0)
                return Error(503, "no opponent");
            User opponent = candidates.FirstOrDefault(u => u.Id > user.RushOpponent) ?? candidates[0];
            if (research)
                user.DonateCurrency -= price;
            else
                user.Gold -= price;
            user.RushCooldown = Now;
            return RushOpponent(user, opponent);
        }

        /// <summary>Revenge on a player whose raid on this one was won.</summary>
        JsonObject RushRevenge(User user, NameValueCollection form)
        {
            int id = Int(form["opponent_id"]);
            if (!raids.Any(r => (int)r["attacker_id"] == id && (int)r["defender_id"] == user.Id && (int)r["is_win"] == 1))
                return Error(504, "nothing to avenge");
            return RushOpponent(user, users[id]);
        }

        /// <summary>
        /// The opponent found: his army, the gold a raid takes (the level's share of his gold, at least its minimum, at
        /// most its limit and his gold) and the attacker rating for 0–3 stars (more against a better defender).
        /// </summary>
        JsonObject RushOpponent(User user, User opponent)
        {
            var balance = RushBalance(user);
            user.RushOpponent = opponent.Id;
            int share = Math.Max((int)balance["reward_min_from"], (int)(opponent.Gold * (float)balance["reward_gold_limit_percent"]));
            user.RushGold = Math.Min(opponent.Gold, Math.Min((int)balance["reward_gold_limit_absolute"], share));
            int step = Math.Max(1, 10 + (opponent.RushDefenderRating - user.RushAttackerRating) / 10);
            user.RushReputation = new[] { -step, step, 2 * step, 3 * step };
            user.RushArmy = new JsonArray(user.Units.Where(u => (int)u["is_built"] == 1).GroupBy(u => (int)u["unit_id"])
                .Select(g => (JsonNode)new JsonObject { ["unit_id"] = g.Key, ["unit_level"] = 1, ["unitsCount"] = g.Count() }).ToArray());
            // The defender's army stands in rows of four squads.
            var team = opponent.Units.Where(u => (int)u["is_built"] == 1).Select((u, i) => (JsonNode)new JsonObject
            {
                ["id"] = (int)u["id"], ["unit_id"] = (int)u["unit_id"], ["is_built"] = 1,
                ["position_x"] = (i % 4 - 1.5f) * 4f, ["position_y"] = i / 4 * 4f, ["def_order"] = 0
            });
            var model = new JsonObject { ["user_model"] = opponent.Model(), ["units_team"] = new JsonArray(team.ToArray()), ["science_unit"] = new JsonArray() };
            return new JsonObject
            {
                ["user_model"] = user.Model(), ["opponent_model"] = model, ["opponent_gold_available"] = user.RushGold,
                ["opponent_rating_no_star"] = user.RushReputation[0], ["opponent_rating_one_star"] = user.RushReputation[1],
                ["opponent_rating_two_star"] = user.RushReputation[2], ["opponent_rating_three_star"] = user.RushReputation[3]
            };
        }

        /// <summary>The raid on the opponent found: a third of its gold for each star moves to the attacker, the ratings change, both keep it.</summary>
        JsonObject RushFinish(User user, NameValueCollection form)
        {
            int id = Int(form["opponent_id"]);
            if (id == 0 || id != user.RushOpponent)
                return Error(505, "no raid on this opponent");
            User opponent = users[id];
            bool win = Int(form["is_win"]) == 1;
            int stars = win ? Math.Clamp(Int(form["stars_count"]), 0, 3) : 0;
            int gold = Math.Min(opponent.Gold, user.RushGold * stars / 3);
            user.Gold += gold;
            opponent.Gold -= gold;
            user.RushGoldTotal += gold;
            user.RushGoldWeek = user.GoldThisWeek() + gold;
            user.RushWeek = Now / 604800;
            if (win)
                user.RushBattlesWon++;
            else
                user.RushBattlesLoose++;
            user.RushAttackerRating = Math.Max(0, user.RushAttackerRating + user.RushReputation[stars]);
            opponent.RushDefenderRating = Math.Max(0, opponent.RushDefenderRating - user.RushReputation[stars]);
            raids.Add(new JsonObject
            {
                ["id"] = raids.Count + 1, ["attacker_id"] = user.Id, ["defender_id"] = id, ["is_win"] = win ? 1 : 0, ["gold"] = gold,
                ["stars_count"] = stars, ["timestamp"] = Now, ["units"] = user.RushArmy.DeepClone()
            });
            user.RushOpponent = 0;
            return new JsonObject { ["user_model"] = user.Model() };
        }

        /// <summary>The players by a raid value, highest first.</summary>
        JsonObject RushLeaderboard(User user, Func<User, int> value)
        {
            var rows = users.Values.OrderByDescending(value).ThenBy(u => u.Id).Take(TopCount).Select(u => (JsonNode)new JsonObject
            {
                ["id"] = u.Id, ["name"] = u.Name, ["level"] = u.Level, ["rush_gold_grabbed_week"] = u.GoldThisWeek(),
                ["rush_gold_grabbed_total"] = u.RushGoldTotal, ["rush_attacker_rating"] = u.RushAttackerRating
            });
            return new JsonObject { ["user_model"] = user.Model(), ["users_list"] = new JsonArray(rows.ToArray()) };
        }
    }
}
