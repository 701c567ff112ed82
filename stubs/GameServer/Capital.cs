// Stand-in for the War Spirit game server: the capital's buildings and builders, the tax, the buildings of captured
// cities and the player's level; each answer computed from the player's state and the static data.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A build sped up for free when this little is left (CapitalBuildingObject's free time), or after an ad.</summary>
        const int FreeBuildTime = 180, AdFreeBuildTime = 600;
        /// <summary>The capital buildings whose income the client shows: the houses' gold, the windmills' provision.</summary>
        const int Houses = 3, Windmills = 17;

        void CapitalCommands(Dictionary<string, Func<User, NameValueCollection, JsonObject>> commands)
        {
            commands["capital_building_create_start"] = CapitalBuildingCreate;
            commands["capital_building_upgrade_start"] = (u, f) => CapitalBuildingStart(u, u.CapitalBuilding(Int(f["user_building_id"])), null);
            commands["capital_building_create_finish"] = CapitalBuildingFinish;
            commands["capital_building_upgrade_finish"] = CapitalBuildingFinish;
            commands["capital_building_create_instant"] = CapitalBuildingInstant;
            commands["inapp_builder_donate"] = BuyBuilder;
            commands["city_tax_collect"] = TaxCollect;
            commands["city_building_create"] = CityBuildingCreate;
        }

        JsonNode StaticRow(string table, int id) => Static[table].AsArray().FirstOrDefault(r => (int)r["id"] == id);

        /// <summary>A new capital building on a place: none of it there yet, and fewer of its kind than the town hall allows (one of a building with no limits).</summary>
        JsonObject CapitalBuildingCreate(User user, NameValueCollection form)
        {
            int id = Int(form["capital_building_id"]), place = Int(form["position_x"]);
            var info = StaticRow("capital_building", id);
            if (info == null)
                return Error(401, "building not found");
            var same = user.CapitalBuildings.Where(b => (int)b["capital_building_id"] == id).ToList();
            var limits = info["hq_limit"].AsArray();
            int hall = user.CapitalBuildings.Where(b => (int)b["capital_building_id"] == 1).Select(b => (int)b["level"]).DefaultIfEmpty(0).Max();
            int limit = limits.Count == 0 ? 1 : limits.Where(l => (int)l["hq_level"] <= hall).OrderBy(l => (int)l["hq_level"]).Select(l => (int)l["buildings_amount"]).LastOrDefault();
            if (same.Count >= limit || same.Any(b => (int)b["position_x"] == place))
                return Error(402, "no room for this building");
            var building = new JsonObject
            {
                ["id"] = user.NextId(), ["user_id"] = user.Id, ["capital_building_id"] = id,
                ["level"] = 0, ["upgrade_timestamp"] = 0L, ["position_x"] = place, ["position_y"] = Int(form["position_y"])
            };
            return CapitalBuildingStart(user, building, info);
        }

        /// <summary>
        /// A build or an upgrade starts: the next level's conditions met (buildings, player level, resources), a builder free;
        /// the price is paid and the timer runs until now + the conditions' time.
        /// </summary>
        JsonObject CapitalBuildingStart(User user, JsonObject building, JsonNode info)
        {
            if (building == null || (long)building["upgrade_timestamp"] > 0)
                return Error(403, "no building to upgrade");
            info ??= StaticRow("capital_building", (int)building["capital_building_id"]);
            var level = info["levels"].AsArray().FirstOrDefault(l => (int)l["capital_building_level"] == (int)building["level"] + 1);
            if (level == null)
                return Error(404, "the building is at its highest level");
            var conditions = Enumerable.Range(1, 5).Select(i => StaticRow("conditions", (int)level["build_condition_" + i + "_id"])).Where(c => c != null).ToList();
            if (!conditions.All(user.Meets))
                return Error(405, "conditions not met");
            if (user.CapitalBuildings.Count(b => (long)b["upgrade_timestamp"] > 0) >= user.BuilderCount())
                return Error(406, "no free builder");
            if (!user.Pay(conditions))
                return Error(407, "not enough resources");
            building["upgrade_timestamp"] = Now + conditions.Sum(c => (int?)c["time"] ?? 0);
            if (!user.CapitalBuildings.Contains(building))
                user.CapitalBuildings.Add(building);
            return CapitalAnswer(user);
        }

        /// <summary>A build or an upgrade whose time is up: the level rises, the builder is free.</summary>
        JsonObject CapitalBuildingFinish(User user, NameValueCollection form)
        {
            var building = user.CapitalBuilding(Int(form["user_building_id"]));
            if (building == null || (long)building["upgrade_timestamp"] == 0 || (long)building["upgrade_timestamp"] > Now)
                return Error(408, "no build to finish");
            Finish(building);
            return CapitalAnswer(user);
        }

        /// <summary>A build finished at once: free in the last minutes (after an ad a little earlier) and during the tutorial, else for crystals by the time left.</summary>
        JsonObject CapitalBuildingInstant(User user, NameValueCollection form)
        {
            var building = user.CapitalBuilding(Int(form["user_building_id"]));
            if (building == null || (long)building["upgrade_timestamp"] == 0)
                return Error(408, "no build to finish");
            long left = (long)building["upgrade_timestamp"] - Now;
            bool free = left <= (Int(form["is_promo"]) == 1 ? AdFreeBuildTime : FreeBuildTime) || !user.Tutorial.Any(t => (int)t["tutorial_step_id"] == 320);
            var prices = Static["capital_building_instant"].AsArray();
            var price = prices.FirstOrDefault(p => left >= (int)p["time_from"] && left <= (int)p["time_to"]) ?? prices.Last();
            int crystals = free ? 0 : (int)price["donate_currency"];
            if (user.DonateCurrency < crystals)
                return Error(407, "not enough resources");
            user.DonateCurrency -= crystals;
            Finish(building);
            return new JsonObject { ["user_model"] = user.Model(), ["user_building_model"] = building.DeepClone() };
        }

        static void Finish(JsonObject building)
        {
            building["level"] = (int)building["level"] + 1;
            building["upgrade_timestamp"] = 0L;
        }

        static JsonObject CapitalAnswer(User user)
        {
            return new JsonObject { ["user_model"] = user.Model(), ["user_capital_buildings"] = User.List(user.CapitalBuildings) };
        }

        /// <summary>A builder bought with crystals: one not working for the player yet, while fewer than three are bought.</summary>
        JsonObject BuyBuilder(User user, NameValueCollection form)
        {
            int id = Int(form["inapp_builder_id"]);
            var info = StaticRow("inapp_builder", id);
            var active = user.ActiveBuilders().ToList();
            if (info == null || active.Any(b => (int)b["inapp_builder_id"] == id) || active.Count >= User.BuyableBuilders)
                return Error(409, "builder not available");
            if (user.DonateCurrency < (int)info["price_donate_currency"])
                return Error(407, "not enough resources");
            user.DonateCurrency -= (int)info["price_donate_currency"];
            user.Builders.Add(new JsonObject { ["id"] = user.NextId(), ["inapp_builder_id"] = id, ["created_timestamp"] = Now });
            return new JsonObject { ["user_model"] = user.Model(), ["inapp_builder"] = User.List(user.ActiveBuilders()) };
        }

        /// <summary>The tax is gathered into gold and provision once TAX_MIN_TIME_PAST has passed since the last collection.</summary>
        JsonObject TaxCollect(User user, NameValueCollection form)
        {
            if (Now - user.LastTaxTimestamp <= Constant("TAX_MIN_TIME_PAST"))
                return Error(410, "tax collected too recently");
            user.Gold += Tax(user, 1);
            user.Gems += Tax(user, 2);
            user.LastTaxTimestamp = Now;
            return new JsonObject { ["user_model"] = user.Model() };
        }

        /// <summary>
        /// The income per hour the client shows (MainController.UpdateTaxPerHour): the houses' gold and the windmills'
        /// provision, plus each captured city's capture reward and its buildings' rewards (stat 1 gold, 2 provision).
        /// </summary>
        int Income(User user, int statId)
        {
            float sum = user.CapitalStat(statId, statId == 1 ? Houses : Windmills);
            string bonus = statId == 1 ? "tax_gold_bonus" : "tax_gems_bonus";
            foreach (var owned in user.Cities.Where(c => (int)c["is_under_attack"] == 0))
            {
                var rewards = owned["buildings"].AsArray().Select(b => (int)StaticRow("city_buildings", (int)b["building_id"])["reward_id"]).Append((int)City((int)owned["city_id"])["occupation_reward_id"]);
                sum += rewards.Sum(r => (int?)StaticRow("rewards", r)?[bonus] ?? 0);
            }
            return (int)sum;
        }

        JsonNode City(int cityId) => Static["islands"].AsArray().SelectMany(i => i["cities"].AsArray()).FirstOrDefault(c => (int)c["id"] == cityId);

        /// <summary>
        /// A building in a captured city: one its type allows and not there yet, while the city has free slots (as many
        /// as the buildings its type allows). The price grows with the buildings of this kind the player has already.
        /// </summary>
        JsonObject CityBuildingCreate(User user, NameValueCollection form)
        {
            var owned = user.Cities.FirstOrDefault(c => (int)c["id"] == Int(form["user_city_id"]) && (int)c["is_under_attack"] == 0);
            int id = Int(form["building_id"]);
            var info = StaticRow("city_buildings", id);
            if (owned == null || info == null)
                return Error(411, "no such city or building");
            int type = (int)City((int)owned["city_id"])["type"];
            bool Allowed(JsonNode b) => type >= (int)b["condition_city_type_id_from"] && type <= (int)b["condition_city_type_id_to"];
            var built = owned["buildings"].AsArray();
            if (!Allowed(info) || built.Any(b => (int)b["building_id"] == id) || built.Count >= Static["city_buildings"].AsArray().Count(Allowed))
                return Error(412, "the building cannot stand in this city");
            int count = 1 + user.Cities.Sum(c => c["buildings"].AsArray().Count(b => (int)b["building_id"] == id));
            var prices = Static["city_building_prices"].AsArray().Where(p => (int)p["building_id"] == id).OrderBy(p => (int)p["count"]).ToList();
            var price = prices.LastOrDefault(p => (int)p["count"] <= count) ?? prices.FirstOrDefault();
            if (price != null && !user.Pay(new[] { StaticRow("conditions", (int)price["condition_id"]) }))
                return Error(407, "not enough resources");
            var building = new JsonObject { ["id"] = user.NextId(), ["city_id"] = (int)owned["id"], ["building_id"] = id };
            built.Add(building);
            user.Reward(StaticRow("rewards", (int)info["reward_id"]));
            return new JsonObject { ["user_model"] = user.Model(), ["user_building_model"] = building.DeepClone() };
        }
    }

    public partial class User
    {
        /// <summary>The builders bought: one free builder works beside them, at most four in all (BuilderController).</summary>
        public const int BuyableBuilders = 3;
        public List<JsonObject> Builders = new List<JsonObject>();

        public JsonObject CapitalBuilding(int id) => CapitalBuildings.FirstOrDefault(b => (int)b["id"] == id);

        /// <summary>The bought builders still working (unlimited ones, working_time 0, always), in the order of their ids.</summary>
        public IEnumerable<JsonObject> ActiveBuilders()
        {
            return Builders.Where(b =>
            {
                int time = (int)data["inapp_builder"].AsArray().First(i => (int)i["id"] == (int)b["inapp_builder_id"])["working_time"];
                return time == 0 || (long)b["created_timestamp"] + time > Server.Now;
            }).OrderBy(b => (int)b["inapp_builder_id"]);
        }

        public int BuilderCount() => 1 + ActiveBuilders().Count();

        /// <summary>Pays the resources of the conditions, if the player has them all.</summary>
        public bool Pay(IEnumerable<JsonNode> conditions)
        {
            int Sum(string key) => conditions.Sum(c => (int?)c[key] ?? 0);
            if (Gold < Sum("gold") || Gems < Sum("gems") || DonateCurrency < Sum("donate_currency") || MagicDust < Sum("magic_dust") || QuestPoint < Sum("quest_point"))
                return false;
            Gold -= Sum("gold");
            Gems -= Sum("gems");
            DonateCurrency -= Sum("donate_currency");
            MagicDust -= Sum("magic_dust");
            QuestPoint -= Sum("quest_point");
            return true;
        }

        /// <summary>A reward's one-time part: resources and experience.</summary>
        public void Reward(JsonNode reward)
        {
            if (reward == null)
                return;
            Gold += (int?)reward["gold"] ?? 0;
            Gems += (int?)reward["gems"] ?? 0;
            DonateCurrency += (int?)reward["donate_currency"] ?? 0;
            MagicDust += (int?)reward["magic_point"] ?? 0;
            QuestPoint += (int?)reward["quest_point"] ?? 0;
            ExpeditionExp += (int?)reward["expedition_exp"] ?? 0;
            AddExp((int?)reward["exp"] ?? 0);
        }

        /// <summary>Experience gained: each exp_level total reached raises the level, and the new level's rewards are paid.</summary>
        public void AddExp(int exp)
        {
            Exp += exp;
            var levels = data["exp_level"].AsArray();
            while (true)
            {
                var current = levels.FirstOrDefault(l => (int)l["level"] == Level);
                var next = levels.FirstOrDefault(l => (int)l["level"] == Level + 1);
                if (current == null || next == null || Exp < (int)current["total_exp"])
                    return;
                Level++;
                Gold += (int)next["reward_gold"];
                Gems += (int)next["reward_gems"];
                DonateCurrency += (int)next["reward_donate_currency"];
            }
        }
    }
}
