// Stand-in for the War Spirit game server: the league (each player's defence army, the tournaments of each league in
// their phases, the fights between members, the rewards by place) and the players' leaderboards by level and trophies.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        /// <summary>The saved defence army: id, unit_id, position_x, position_y, def_order.</summary>
        public List<JsonObject> DefenceUnits = new List<JsonObject>();
        /// <summary>The member of the player's tournament found by the last fight search (0: none).</summary>
        public int LeagueOpponent;
    }

    public partial class Server
    {
        const int TopCount = 100;
        readonly List<Tournament> tournaments = new List<Tournament>();
        int nextTournamentId = 1;

        class Tournament
        {
            public int Id, LeagueId;
            public long Start;
            public readonly List<JsonObject> Members = new List<JsonObject>();
            public readonly List<JsonObject> Fights = new List<JsonObject>();
        }

        void AddLeagueCommands(Dictionary<string, Func<User, NameValueCollection, JsonObject>> list)
        {
            list["tournament_defence_save"] = SaveDefence;
            list["tournament_join"] = JoinTournament;
            list["tournament_update"] = (u, f) => new JsonObject { ["user_model"] = u.Model(), ["tournament"] = TournamentModel(u) };
            list["tournament_fight_search"] = SearchLeagueFight;
            list["tournament_fight_finish"] = FinishLeagueFight;
            list["tournament_reward"] = TournamentReward;
            list["user_leaderboard_level"] = (u, f) => Leaderboard(f["contry_code"], p => p.Level);
            list["user_leaderboard_trophies"] = (u, f) => Leaderboard(f["contry_code"], p => p.Trophies);
        }

        /// <summary>Moves the start of the player's tournament the given seconds earlier (a later phase comes sooner).</summary>
        public void MoveTournamentStart(int userId, int seconds)
        {
            lock (gate)
                Current(users[userId]).Start -= seconds;
        }

        float Constant(string name)
        {
            return (float)Static["constants"].AsArray().First(c => (string)c["name"] == name)["value"];
        }

        /// <summary>1 while members join, 2 while they fight, 3 for the rewards: timed from the start by the static data.</summary>
        int Phase(Tournament t)
        {
            long age = Now - t.Start;
            float first = Constant("TOURNAMENT_FIRST_PHASE_COOLDOWN");
            return age < first ? 1 : age < first + Constant("TOURNAMENT_SECOND_PHASE_COOLDOWN") ? 2 : 3;
        }

        Tournament Current(User user)
        {
            return tournaments.LastOrDefault(t => TournamentMember(t, user.Id) != null);
        }

        static JsonObject TournamentMember(Tournament t, int userId)
        {
            return t.Members.FirstOrDefault(m => (int)m["user_id"] == userId);
        }

        static int Wins(JsonObject m) => (int)m["attacks_won"] + (int)m["defends_won"];
        static int Losses(JsonObject m) => (int)m["attacks_lose"] + (int)m["defends_lose"];

        static void Count(JsonObject member, string key)
        {
            member[key] = (int)member[key] + 1;
        }

        JsonObject TournamentModel(User user)
        {
            Tournament t = Current(user);
            if (t == null)
                return null;
            var members = t.Members.Select(m =>
            {
                var row = (JsonObject)m.DeepClone();
                row["user_name"] = users[(int)m["user_id"]].Name;
                row["user_country_code"] = users[(int)m["user_id"]].CountryCode;
                return (JsonNode)row;
            });
            return new JsonObject
            {
                ["id"] = t.Id, ["league_id"] = t.LeagueId, ["start_timestamp"] = t.Start, ["phase"] = Phase(t),
                ["members"] = new JsonArray(members.ToArray()), ["fights"] = User.List(t.Fights)
            };
        }

        /// <summary>The defence army ("unit:x:z:order;…", none for an empty one) replaces the saved one.</summary>
        JsonObject SaveDefence(User user, NameValueCollection form)
        {
            user.DefenceUnits.Clear();
            foreach (string unit in (form["units"] ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] part = unit.Split(':');
                user.DefenceUnits.Add(new JsonObject
                {
                    ["id"] = user.NextId(), ["unit_id"] = Int(part[0]), ["is_built"] = 1,
                    ["position_x"] = float.Parse(part[1], CultureInfo.InvariantCulture), ["position_y"] = float.Parse(part[2], CultureInfo.InvariantCulture),
                    ["def_order"] = Int(part[3])
                });
            }
            return new JsonObject { ["user_model"] = user.Model(), ["user_defence_units"] = User.List(user.DefenceUnits) };
        }

        /// <summary>
        /// A player with a defence army and no tournament running (or its reward collected) joins a tournament of his
        /// league still gathering members, else a new one; a player of no league yet enters the one of his trophies.
        /// </summary>
        JsonObject JoinTournament(User user, NameValueCollection form)
        {
            if (user.DefenceUnits.Count == 0)
                return Error(401, "no defence army");
            Tournament t = Current(user);
            if (t != null && (Phase(t) < 3 || (int)TournamentMember(t, user.Id)["is_rewarded"] == 0))
                return Error(402, "already in a tournament");
            if (user.LeagueId == 0)
                user.LeagueId = (int)Static["league"].AsArray().First(l => (int)l["id"] > 0 && (int)l["min_rating"] <= user.Trophies && user.Trophies <= (int)l["max_rating"])["id"];
            t = tournaments.FirstOrDefault(o => o.LeagueId == user.LeagueId && Phase(o) == 1 && o.Members.Count < Constant("TOURNAMENT_MAX_MEMBERS_Length"));
            if (t == null)
            {
                t = new Tournament { Id = nextTournamentId++, LeagueId = user.LeagueId, Start = Now };
                tournaments.Add(t);
            }
            t.Members.Add(new JsonObject
            {
                ["id"] = user.NextId(), ["tournament_id"] = t.Id, ["user_id"] = user.Id, ["attacks_won"] = 0, ["attacks_lose"] = 0,
                ["defends_won"] = 0, ["defends_lose"] = 0, ["is_rewarded"] = 0
            });
            return new JsonObject { ["user_model"] = user.Model(), ["tournament"] = TournamentModel(user) };
        }

        /// <summary>In the fight phase: the next member the player has not attacked yet, with his defence army.</summary>
        JsonObject SearchLeagueFight(User user, NameValueCollection form)
        {
            Tournament t = Current(user);
            if (t == null || Phase(t) != 2)
                return Error(403, "no tournament in its fight phase");
            var attacked = t.Fights.Where(f => (int)f["attacker_user_id"] == user.Id).Select(f => (int)f["defender_user_id"]).ToList();
            var member = t.Members.FirstOrDefault(m => (int)m["user_id"] != user.Id && !attacked.Contains((int)m["user_id"]));
            if (member == null)
                return Error(404, "every member attacked");
            User opponent = users[(int)member["user_id"]];
            user.LeagueOpponent = opponent.Id;
            var model = new JsonObject { ["user_model"] = opponent.Model(), ["units"] = User.List(opponent.DefenceUnits), ["unit_upgrades"] = new JsonArray() };
            return new JsonObject { ["user_model"] = user.Model(), ["opponent_model"] = model };
        }

        /// <summary>The fight with the member found: recorded, trophies from the loser to the winner, the league's fight reward.</summary>
        JsonObject FinishLeagueFight(User user, NameValueCollection form)
        {
            Tournament t = Current(user);
            int opponentId = Int(form["opponent_id"]);
            if (t == null || Phase(t) != 2 || opponentId == 0 || opponentId != user.LeagueOpponent)
                return Error(405, "no fight with this opponent");
            user.LeagueOpponent = 0;
            bool win = Int(form["is_win"]) == 1;
            t.Fights.Add(new JsonObject
            {
                ["id"] = user.NextId(), ["attacker_user_id"] = user.Id, ["defender_user_id"] = opponentId, ["is_win"] = win ? 1 : 0, ["timestamp"] = Now
            });
            Count(TournamentMember(t, user.Id), win ? "attacks_won" : "attacks_lose");
            Count(TournamentMember(t, opponentId), win ? "defends_lose" : "defends_won");
            User winner = win ? user : users[opponentId], loser = win ? users[opponentId] : user;
            winner.Trophies += (int)Constant("TOURNAMENT_FIGHT_WIN_TROPHIES");
            loser.Trophies = Math.Max(0, loser.Trophies - (int)Constant("TOURNAMENT_FIGHT_LOSE_TROPHIES"));
            var league = StaticRow("league", t.LeagueId);
            string result = win ? "win" : "lose";
            user.DonateCurrency += (int)league["tourn_fight_" + result + "_donate_currency"];
            user.Gems += (int)league["tourn_fight_" + result + "_gems"];
            if (win)
                user.AddExp((int)Constant("TOURNAMENT_FIGHT_WIN_EXP_REWARD"));
            return new JsonObject { ["user_model"] = user.Model(), ["tournament"] = TournamentModel(user) };
        }

        /// <summary>
        /// After the fights: the league's reward for the player's place (by wins, then fewest losses), once; the player
        /// goes up to the next league.
        /// </summary>
        JsonObject TournamentReward(User user, NameValueCollection form)
        {
            Tournament t = Current(user);
            if (t == null || Phase(t) != 3 || (int)TournamentMember(t, user.Id)["is_rewarded"] == 1)
                return Error(406, "no reward to collect");
            var ranked = t.Members.OrderByDescending(Wins).ThenBy(Losses).ThenBy(m => (int)m["user_id"]).ToList();
            int place = ranked.FindIndex(m => (int)m["user_id"] == user.Id) + 1;
            string prize = place <= 3 ? place.ToString() : "other";
            var league = StaticRow("league", t.LeagueId);
            user.DonateCurrency += (int)league["tourn_win_" + prize + "_donate_currency"];
            user.Gems += (int)league["tourn_win_" + prize + "_gems"];
            user.AddExp(place == 1 ? (int)Constant("TOURNAMENT_PLACE_1_EXP_REWARD") : place <= 3 ? (int)Constant("TOURNAMENT_PLACE_2_3_EXP_REWARD") : 0);
            TournamentMember(t, user.Id)["is_rewarded"] = 1;
            if (StaticRow("league", t.LeagueId + 1) != null)
                user.LeagueId = t.LeagueId + 1;
            return new JsonObject { ["user_model"] = user.Model() };
        }

        /// <summary>The players of a country ("ZZ": all) by the value, highest first.</summary>
        JsonObject Leaderboard(string country, Func<User, int> value)
        {
            var rows = users.Values.Where(u => country == "ZZ" || u.CountryCode == country).OrderByDescending(value).ThenBy(u => u.Id).Take(TopCount)
                .Select(u => (JsonNode)new JsonObject
                {
                    ["id"] = u.Id, ["user_id"] = u.Id, ["name"] = u.Name, ["level"] = u.Level, ["trophies"] = u.Trophies,
                    ["league_id"] = u.LeagueId, ["country_code"] = u.CountryCode
                });
            return new JsonObject { ["users_list"] = new JsonArray(rows.ToArray()) };
        }
    }
}
