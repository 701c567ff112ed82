// Stand-in for the War Spirit game server: clan wars. Each war runs from its start: registration (phase 1) for
// CLAN_WAR_PHASE_SEARCH seconds, then the registered clans are matched by rating and fight (phase 2) for
// CLAN_WAR_PHASE_FIGHT seconds; then the war is settled (clan ratings, rewards by place) and the next one starts.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ClanWar
    {
        public int Id;
        public long Start;
        public bool Matched;
        /// <summary>The registered clans (clan_id, registration_timestamp), the matches, the fights.</summary>
        public List<JsonObject> Entries = new List<JsonObject>(), Matches = new List<JsonObject>(), Fights = new List<JsonObject>();
        /// <summary>The opponent each attacker was given and has not fought yet.</summary>
        public Dictionary<int, int> Searched = new Dictionary<int, int>();
    }

    public partial class User
    {
        public List<JsonObject> ClanWarRewards = new List<JsonObject>();
    }

    public partial class Server
    {
        readonly List<ClanWar> clanWars = new List<ClanWar>();

        void ClanWarCommands()
        {
            commands["clan_war_status"] = ClanWarStatus;
            commands["clan_war_list"] = ClanWarList;
            commands["clan_war_join"] = ClanWarJoin;
            commands["clan_war_fight_list"] = ClanWarFightList;
            commands["clan_war_fight_search"] = ClanWarFightSearch;
            commands["clan_war_fight_finish"] = ClanWarFightFinish;
            commands["clan_war_reward"] = ClanWarReward;
        }

        /// <summary>Moves the current clan war's start this many seconds earlier (to reach a later phase).</summary>
        public void MoveClanWarStart(long seconds)
        {
            lock (gate)
                CurrentClanWar().Start -= seconds;
        }

        /// <summary>The war now: the first starts at the day's start (UTC); a war over is settled and followed by the next.</summary>
        ClanWar CurrentClanWar()
        {
            long search = (int)Constant("CLAN_WAR_PHASE_SEARCH"), length = search + (int)Constant("CLAN_WAR_PHASE_FIGHT");
            if (clanWars.Count == 0)
                clanWars.Add(new ClanWar { Id = 1, Start = Now - Now % 86400 });
            var war = clanWars[clanWars.Count - 1];
            while (Now >= war.Start + length)
            {
                SettleClanWar(war);
                war = new ClanWar { Id = war.Id + 1, Start = war.Start + length };
                clanWars.Add(war);
            }
            if (Now >= war.Start + search)
                MatchClans(war);
            return war;
        }

        int ClanWarPhase(ClanWar war)
        {
            return Now < war.Start + (int)Constant("CLAN_WAR_PHASE_SEARCH") ? 1 : 2;
        }

        /// <summary>The registered clans that still exist, by clan-war rating (their places).</summary>
        List<Clan> ClanWarPlaces(ClanWar war)
        {
            return war.Entries.Where(e => clans.ContainsKey((int)e["clan_id"])).Select(e => clans[(int)e["clan_id"]]).OrderByDescending(c => c.WarRating).ToList();
        }

        /// <summary>The clans paired by place (1 with 2, 3 with 4, …); an odd last one waits.</summary>
        void MatchClans(ClanWar war)
        {
            if (war.Matched)
                return;
            war.Matched = true;
            var places = ClanWarPlaces(war);
            for (int i = 0; i + 1 < places.Count; i += 2)
                war.Matches.Add(new JsonObject
                {
                    ["id"] = nextClanRecordId++, ["clan_1_id"] = places[i].Id, ["clan_2_id"] = places[i + 1].Id,
                    ["score_1_clan"] = 0, ["score_2_clan"] = 0, ["timestamp"] = Now
                });
        }

        /// <summary>Each matched clan's rating and its members' rewards by its place and its result (the higher score wins).</summary>
        void SettleClanWar(ClanWar war)
        {
            MatchClans(war);
            var places = ClanWarPlaces(war);
            foreach (var match in war.Matches)
                for (int side = 1; side <= 2; side++)
                {
                    if (!clans.TryGetValue((int)match["clan_" + side + "_id"], out Clan clan))
                        continue;
                    bool win = (int)match["score_" + side + "_clan"] > (int)match["score_" + (3 - side) + "_clan"];
                    int place = places.IndexOf(clan) + 1;
                    var row = Static["clan_war"].AsArray().First(r => (int)r["place_from"] <= place && place <= (int)r["place_to"]);
                    clan.WarRating += (int)row[win ? "win_clan_rating" : "lose_clan_rating"];
                    foreach (var member in clan.Members)
                        users[(int)member["user_id"]].ClanWarRewards.Add(new JsonObject
                        {
                            ["id"] = nextClanRecordId++, ["clan_war_id"] = war.Id, ["reward_id"] = (int)row[win ? "win_reward_id" : "lose_reward_id"], ["is_rewarded"] = 0
                        });
                }
        }

        /// <summary>The clan's entry in the war (id: the war's id, 0 when the clan is not registered).</summary>
        JsonObject ClanWarEntry(ClanWar war, Clan clan)
        {
            var entry = war.Entries.FirstOrDefault(e => (int)e["clan_id"] == clan.Id);
            return new JsonObject
            {
                ["id"] = entry != null ? war.Id : 0, ["clan_id"] = clan.Id, ["clan_rating"] = clan.WarRating,
                ["place"] = ClanWarPlaces(war).IndexOf(clan) + 1, ["registration_timestamp"] = entry != null ? (long)entry["registration_timestamp"] : 0,
                ["clan_level"] = clan.Level, ["clan_members_count"] = clan.Members.Count, ["clan_glory"] = ClanGlory(clan),
                ["clan_name"] = clan.Name, ["clan_country_id"] = clan.CountryId
            };
        }

        JsonObject ClanWarMatchModel(JsonObject match)
        {
            var model = match.DeepClone().AsObject();
            for (int side = 1; side <= 2; side++)
                if (clans.TryGetValue((int)match["clan_" + side + "_id"], out Clan clan))
                {
                    model["name_" + side] = clan.Name;
                    model["country_" + side + "_id"] = clan.CountryId;
                }
            return model;
        }

        /// <summary>The player's clan's match in the current war and the other clan (null when not matched).</summary>
        JsonObject ClanWarMatchOf(User user, ClanWar war, out Clan enemy)
        {
            enemy = null;
            var match = war.Matches.FirstOrDefault(m => (int)m["clan_1_id"] == user.ClanId || (int)m["clan_2_id"] == user.ClanId);
            if (match == null)
                return null;
            int enemyId = (int)match["clan_1_id"] == user.ClanId ? (int)match["clan_2_id"] : (int)match["clan_1_id"];
            return clans.TryGetValue(enemyId, out enemy) ? match : null;
        }

        JsonArray ClanWarFights(ClanWar war, Clan clan1, Clan clan2)
        {
            var ids = clan1.Members.Concat(clan2.Members).Select(m => (int)m["user_id"]).ToList();
            return User.List(war.Fights.Where(f => ids.Contains((int)f["attacker_user_id"]) && ids.Contains((int)f["defender_user_id"])));
        }

        JsonObject ClanWarStatus(User user, NameValueCollection form)
        {
            var war = CurrentClanWar();
            var answer = new JsonObject { ["user_model"] = user.Model(), ["clan_war_phase"] = ClanWarPhase(war) };
            if (user.ClanId > 0)
                answer["clan_war"] = ClanWarEntry(war, clans[user.ClanId]);
            return answer;
        }

        JsonObject ClanWarList(User user, NameValueCollection form)
        {
            var war = CurrentClanWar();
            return new JsonObject
            {
                ["user_model"] = user.Model(),
                ["clan_wars_list"] = new JsonArray(ClanWarPlaces(war).Select(c => (JsonNode)ClanWarEntry(war, c)).ToArray()),
                ["clan_wars_match"] = new JsonArray(war.Matches.Select(m => (JsonNode)ClanWarMatchModel(m)).ToArray())
            };
        }

        /// <summary>The clan's leader registers it in the registration phase.</summary>
        JsonObject ClanWarJoin(User user, NameValueCollection form)
        {
            var war = CurrentClanWar();
            if (MyRole(user) < Leader)
                return Error(259, "only the leader registers the clan");
            if (ClanWarPhase(war) != 1)
                return Error(421, "the registration is over");
            if (!war.Entries.Any(e => (int)e["clan_id"] == user.ClanId))
                war.Entries.Add(new JsonObject { ["clan_id"] = user.ClanId, ["registration_timestamp"] = Now });
            return new JsonObject { ["user_model"] = user.Model(), ["clan_war_model"] = ClanWarEntry(war, clans[user.ClanId]) };
        }

        JsonObject ClanWarFightList(User user, NameValueCollection form)
        {
            var war = CurrentClanWar();
            var answer = new JsonObject { ["user_model"] = user.Model() };
            var match = ClanWarMatchOf(user, war, out Clan enemy);
            if (match != null)
            {
                var clan = clans[user.ClanId];
                answer["clan_1_model"] = ClanModel(clan, true);
                answer["clan_2_model"] = ClanModel(enemy, true);
                answer["clan_war_fights"] = ClanWarFights(war, clan, enemy);
            }
            return answer;
        }

        /// <summary>
        /// In the fight phase, a member of the other clan whom the player has not fought yet (the least fought first), with
        /// that player's army: its built units in a line, spawned at the start.
        /// </summary>
        JsonObject ClanWarFightSearch(User user, NameValueCollection form)
        {
            var war = CurrentClanWar();
            var match = ClanWarMatchOf(user, war, out Clan enemy);
            if (match == null || ClanWarPhase(war) != 2)
                return Error(422, "no clan war fight now");
            var fought = war.Fights.Where(f => (int)f["attacker_user_id"] == user.Id).Select(f => (int)f["defender_user_id"]).ToList();
            var opponent = enemy.Members.Select(m => users[(int)m["user_id"]]).Where(u => !fought.Contains(u.Id))
                .OrderBy(u => war.Fights.Count(f => (int)f["defender_user_id"] == u.Id)).FirstOrDefault();
            if (opponent == null)
                return Error(423, "every member of the other clan was fought");
            war.Searched[user.Id] = opponent.Id;
            var army = opponent.Units.Where(u => (int)u["is_built"] == 1).Select((u, i) => (JsonNode)new JsonObject
            {
                ["id"] = (int)u["id"], ["unit_id"] = (int)u["unit_id"], ["is_built"] = 1,
                ["position_x"] = 3 * (i % 5) - 6, ["position_y"] = 3 * (i / 5), ["def_order"] = 0
            });
            return new JsonObject
            {
                ["user_model"] = user.Model(),
                ["opponent_model"] = new JsonObject { ["user_model"] = opponent.Model(), ["units"] = new JsonArray(army.ToArray()), ["unit_upgrades"] = new JsonArray() }
            };
        }

        /// <summary>
        /// The fight with the opponent found: kept; a win scores for the clan's match; the reward and the glory (trophies)
        /// of clan_war_battle's row for the clans' difference of places.
        /// </summary>
        JsonObject ClanWarFightFinish(User user, NameValueCollection form)
        {
            var war = CurrentClanWar();
            var match = ClanWarMatchOf(user, war, out Clan enemy);
            int opponent = Int(form["opponent_user_id"]);
            if (match == null || ClanWarPhase(war) != 2 || !war.Searched.TryGetValue(user.Id, out int searched) || searched != opponent)
                return Error(424, "no clan war fight with this player");
            war.Searched.Remove(user.Id);
            bool win = Int(form["is_win"]) == 1;
            var clan = clans[user.ClanId];
            war.Fights.Add(new JsonObject
            {
                ["id"] = nextClanRecordId++, ["attacker_user_id"] = user.Id, ["defender_user_id"] = opponent,
                ["clan_war_id"] = war.Id, ["is_win"] = win ? 1 : 0, ["timestamp"] = Now
            });
            string score = (int)match["clan_1_id"] == clan.Id ? "score_1_clan" : "score_2_clan";
            if (win)
                match[score] = (int)match[score] + 1;
            var places = ClanWarPlaces(war);
            int difference = places.IndexOf(clan) - places.IndexOf(enemy);
            var row = Static["clan_war_battle"].AsArray().Where(r => (int)r["diff_place"] <= Math.Max(0, difference)).OrderBy(r => (int)r["diff_place"]).Last();
            user.Reward(StaticRow("rewards", (int)row[win ? "win_reward_id" : "lose_reward_id"]));
            user.Trophies = Math.Max(0, user.Trophies + (int)row[win ? "win_personal_clan_rating" : "lose_personal_clan_rating"]);
            return new JsonObject
            {
                ["user_model"] = user.Model(), ["clan_model"] = ClanModel(clan, true),
                ["clan_war_match"] = ClanWarMatchModel(match), ["clan_war_fights"] = ClanWarFights(war, clan, enemy)
            };
        }

        /// <summary>A reward of a settled war, taken once.</summary>
        JsonObject ClanWarReward(User user, NameValueCollection form)
        {
            CurrentClanWar();
            var reward = user.ClanWarRewards.FirstOrDefault(r => (int)r["id"] == Int(form["clan_war_reward_id"]));
            if (reward == null || (int)reward["is_rewarded"] == 1)
                return Error(425, "no such reward to take");
            user.Reward(StaticRow("rewards", (int)reward["reward_id"]));
            reward["is_rewarded"] = 1;
            return new JsonObject { ["user_model"] = user.Model(), ["clan_war_rewards"] = User.List(new[] { reward }) };
        }

        /// <summary>The player's rewards of the settled wars (the login's clan_war_rewards).</summary>
        JsonArray ClanWarRewards(User user)
        {
            CurrentClanWar();
            return User.List(user.ClanWarRewards);
        }
    }
}
