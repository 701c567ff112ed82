// Stand-in for the War Spirit game server: expeditions (units and commanders sent away for rewards) and their commanders.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        /// <summary>The expeditions under way (their events and units, as the client reads them).</summary>
        public List<JsonObject> Expeditions = new List<JsonObject>();
        /// <summary>The commanders bought (id, commander_id, user_expedition_id: 0 when free).</summary>
        public List<JsonObject> Commanders = new List<JsonObject>();
    }

    public partial class Server
    {
        /// <summary>Seconds between two messages of an expedition (the client shows one a minute).</summary>
        const int ExpeditionMessageTime = 60;

        void ExpeditionCommands(Dictionary<string, Func<User, NameValueCollection, JsonObject>> commands)
        {
            commands["expedition_start"] = StartExpedition;
            commands["expedition_return"] = (u, f) => ReturnExpedition(u, f, false);
            commands["expedition_returndonate"] = (u, f) => ReturnExpedition(u, f, true);
            commands["expedition_abandon"] = AbandonExpedition;
            commands["expedition_finish"] = FinishExpedition;
            commands["expedition_commander_purchase"] = BuyCommander;
        }

        void ExpeditionState(User user, JsonObject state)
        {
            state["expeditions"] = User.List(user.Expeditions);
            state["expedition_commanders"] = User.List(user.Commanders);
        }

        JsonObject ExpeditionAnswer(User user)
        {
            var answer = new JsonObject { ["user_model"] = user.Model(), ["user_units"] = User.List(user.Units) };
            ExpeditionState(user, answer);
            return answer;
        }

        static JsonArray Decoded(string base64) => JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty))).AsArray();

        /// <summary>
        /// Units (squads of the army, by slot) and free commanders leave on an expedition, within the expedition level's
        /// limits (expeditions at once, command points in all and per slot, commander slots). Its events are the complexities
        /// of a revenue scenario, one per event number; it ends when its last message is due.
        /// </summary>
        JsonObject StartExpedition(User user, NameValueCollection form)
        {
            JsonArray units, commanders;
            try
            {
                units = Decoded(form["units"]);
                commanders = Decoded(form["commanders"]);
            }
            catch (Exception)
            {
                return Error(501, "no units sent");
            }
            var level = Static["expedition_level"][user.ExpeditionLevel - 1];
            if (user.Expeditions.Count >= (int)level["expedition_number"])
                return Error(502, "no expedition free");
            var army = units.Select(u => user.Units.FirstOrDefault(o => (int)o["id"] == (int)u["user_unit_id"] && (int)o["unit_id"] == (int)u["unit_id"])).ToList();
            if (units.Count == 0 || army.Contains(null) || army.Distinct().Count() != army.Count)
                return Error(503, "units not in the army");
            var points = units.GroupBy(u => (int)u["slot_id"]).Select(slot => slot.Sum(u => (int)StaticRow("units", (int)u["unit_id"])["command_points"])).ToList();
            if (points.Sum() > (int)level["expedition_command_points"] || points.Max() > (int)level["command_points_per_slot"])
                return Error(504, "too many command points");
            var leaders = commanders.Select(c => user.Commanders.FirstOrDefault(o => (int)o["id"] == (int)c && (int)o["user_expedition_id"] == 0)).ToList();
            if (leaders.Contains(null) || leaders.Distinct().Count() != leaders.Count || leaders.Count > (int)level["commander_slots"])
                return Error(505, "commanders not free");

            int id = user.NextId();
            var scenarios = Static["expedition_complexity"].AsArray().Select(c => (int)c["expedition_scenario_id"]).Distinct().ToList();
            int scenario = scenarios[Random.Shared.Next(scenarios.Count)];
            var events = new JsonArray();
            int messages = 0;
            foreach (var complexity in Static["expedition_complexity"].AsArray().Where(c => (int)c["expedition_scenario_id"] == scenario).OrderBy(c => (int)c["event_number"]))
            {
                events.Add(new JsonObject { ["id"] = user.NextId(), ["user_expedition_id"] = id, ["expedition_event_id"] = (int)complexity["event_number"], ["expedition_complexity_id"] = (int)complexity["id"] });
                messages += Static["expedition_event"].AsArray().Count(e => (int)e["event_number"] == (int)complexity["event_number"]);
            }
            var sent = new JsonArray();
            for (int i = 0; i < units.Count; i++)
            {
                sent.Add(new JsonObject { ["id"] = (int)army[i]["id"], ["user_expedition_id"] = id, ["unit_id"] = (int)army[i]["unit_id"], ["donate_unit_id"] = 0, ["level"] = 1, ["slot_id"] = (int)units[i]["slot_id"] });
                user.Units.Remove(army[i]);
            }
            leaders.ForEach(c => c["user_expedition_id"] = id);
            user.Expeditions.Add(new JsonObject
            {
                ["id"] = id, ["user_id"] = user.Id, ["start_timestamp"] = Now, ["finish_timestamp"] = Now + ExpeditionMessageTime * Math.Max(0, messages - 1),
                ["return_timestamp"] = 0, ["revenue_scenario_id"] = scenario, ["events"] = events, ["units"] = sent
            });
            return ExpeditionAnswer(user);
        }

        JsonObject Expedition(User user, NameValueCollection form) => user.Expeditions.FirstOrDefault(e => (int)e["id"] == Int(form["user_expedition_id"]));

        /// <summary>The sum of a bonus of the expedition's commanders.</summary>
        float CommanderBonus(User user, int expeditionId, string bonus)
        {
            return user.Commanders.Where(c => (int)c["user_expedition_id"] == expeditionId).Sum(c => (float)StaticRow("expedition_commander", (int)c["commander_id"])[bonus]);
        }

        /// <summary>
        /// The expedition turns back: while under way it stops now and comes back free; once all its events are past (lost)
        /// it is brought back for the crystals of its return price. The way back lasts as long as the way out, less the commanders' come-back bonus.
        /// </summary>
        JsonObject ReturnExpedition(User user, NameValueCollection form, bool lost)
        {
            var expedition = Expedition(user, form);
            if (expedition == null || Long(expedition["return_timestamp"]) != 0 || (Long(expedition["finish_timestamp"]) <= Now) != lost)
                return Error(506, "expedition cannot return");
            long start = Long(expedition["start_timestamp"]);
            if (lost)
            {
                int price = ReturnPrice(Long(expedition["finish_timestamp"]) - start);
                if (user.DonateCurrency < price)
                    return Error(404, "not enough crystals");
                user.DonateCurrency -= price;
            }
            else
                expedition["finish_timestamp"] = Now;
            long way = Long(expedition["finish_timestamp"]) - start;
            expedition["return_timestamp"] = Now + (long)(way * Math.Max(0f, 1f - CommanderBonus(user, (int)expedition["id"], "come_back_bonus")));
            return ExpeditionAnswer(user);
        }

        /// <summary>The crystals to bring back an expedition that was away so long: the price of the last return time reached.</summary>
        int ReturnPrice(long away)
        {
            return (int)Static["expedition_return_price"].AsArray().Last(p => (int)p["return_time"] <= away || p == Static["expedition_return_price"][0])["donate_currency"];
        }

        /// <summary>The expedition given up: its units are lost, its commanders free again.</summary>
        JsonObject AbandonExpedition(User user, NameValueCollection form)
        {
            var expedition = Expedition(user, form);
            if (expedition == null)
                return Error(507, "no such expedition");
            EndExpedition(user, expedition);
            return ExpeditionAnswer(user);
        }

        /// <summary>
        /// The expedition back home: its units rejoin the army, the revenue of the events it went through (the scenario's
        /// resources, raised by the commanders' bonuses) and its expedition experience are given, the level rises with it.
        /// </summary>
        JsonObject FinishExpedition(User user, NameValueCollection form)
        {
            var expedition = Expedition(user, form);
            long back = expedition == null ? 0 : Long(expedition["return_timestamp"]);
            if (back == 0 || back > Now)
                return Error(508, "expedition not back yet");
            int id = (int)expedition["id"];
            long time = Long(expedition["start_timestamp"]), finish = Long(expedition["finish_timestamp"]);
            float revenue = 0, exp = 0;
            foreach (var e in expedition["events"].AsArray())
            {
                if (time > finish)
                    break;
                var complexity = StaticRow("expedition_complexity", (int)e["expedition_complexity_id"]);
                revenue += (int)complexity["revenue"];
                exp += (int)complexity["expedition_exp"];
                time += ExpeditionMessageTime * Static["expedition_event"].AsArray().Count(s => (int)s["event_number"] == (int)e["expedition_event_id"]);
            }
            var scenario = Static["expedition_revenue"].AsArray().First(r => (int)r["expedition_scenario_id"] == (int)expedition["revenue_scenario_id"]);
            int Gain(string resource, string bonus) => (int)(revenue * (float)scenario[resource] * (1f + CommanderBonus(user, id, bonus)));
            user.Gold += Gain("gold", "gold_bonus");
            user.Gems += Gain("gems", "gems_bonus");
            user.DonateCurrency += Gain("donate_currency", "donate_currency_bonus");
            user.MagicDust += Gain("magic_dust", "magic_point_bonus");
            user.ExpeditionExp += (int)(exp * (1f + CommanderBonus(user, id, "expedition_exp_bonus")));
            var levels = Static["expedition_level"].AsArray();
            while (user.ExpeditionLevel < levels.Count && user.ExpeditionExp >= (int)levels[user.ExpeditionLevel - 1]["expedition_exp"])
                user.ExpeditionLevel++;
            foreach (var unit in expedition["units"].AsArray())
                user.Units.Add(new JsonObject { ["id"] = (int)unit["id"], ["unit_id"] = (int)unit["unit_id"], ["is_built"] = 1, ["building_timestamp"] = 0 });
            EndExpedition(user, expedition);
            return ExpeditionAnswer(user);
        }

        static void EndExpedition(User user, JsonObject expedition)
        {
            user.Expeditions.Remove(expedition);
            foreach (var commander in user.Commanders.Where(c => (int)c["user_expedition_id"] == (int)expedition["id"]))
                commander["user_expedition_id"] = 0;
        }

        /// <summary>
        /// A commander bought with crystals: the price and rank follow the commander points the player holds (the last price
        /// step reached); the commander is one of that rank.
        /// </summary>
        JsonObject BuyCommander(User user, NameValueCollection form)
        {
            int points = user.Commanders.Sum(c => (int)StaticRow("expedition_commander_rank", (int)StaticRow("expedition_commander", (int)c["commander_id"])["rank_id"])["commander_points"]);
            var prices = Static["expedition_commander_price"].AsArray();
            var price = prices.Last(p => (int)p["commanders_points_from"] <= points || p == prices[0]);
            int cost = (int)price["donate_currancy"];
            if (user.DonateCurrency < cost)
                return Error(404, "not enough crystals");
            var rank = Static["expedition_commander"].AsArray().Where(c => (int)c["rank_id"] == (int)price["commander_rank_id"]).ToList();
            user.DonateCurrency -= cost;
            user.Commanders.Add(new JsonObject { ["id"] = user.NextId(), ["commander_id"] = (int)rank[Random.Shared.Next(rank.Count)]["id"], ["user_expedition_id"] = 0 });
            return new JsonObject { ["user_model"] = user.Model(), ["expedition_commanders"] = User.List(user.Commanders) };
        }
    }
}
