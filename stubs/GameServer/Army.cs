// Stand-in for the War Spirit game server: the army (the hires in the barracks' queues, the academy's unit levels, the
// embassy's premium units, the hospital's wounded); each answer computed from the player's state and the static data.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        public List<JsonObject> UnitUpgrades = new List<JsonObject>();
        public List<JsonObject> DonateUnits = new List<JsonObject>();
        public List<JsonObject> Hospital = new List<JsonObject>();

        JsonNode UnitInfo(int unitId) => data["units"].AsArray().First(u => (int)u["id"] == unitId);

        /// <summary>A unit's level: raised in the academy, else 1.</summary>
        public int UnitLevel(int unitId) => UnitUpgrades.Where(u => (int)u["unit_id"] == unitId).Select(u => (int)u["level"]).DefaultIfEmpty(1).First();

        public JsonNode UnitLevelInfo(int unitId, int level) => UnitInfo(unitId)["levels"].AsArray().FirstOrDefault(l => (int)l["level"] == level);

        /// <summary>The command points of the army, the units in hire included.</summary>
        public int ArmyCost() => Units.Sum(u => (int)UnitInfo((int)u["unit_id"])["command_points"]);

        /// <summary>The units in hire of a unit type (the queue of its barracks).</summary>
        public IEnumerable<JsonObject> HireQueue(int type) => Units.Where(u => (int)u["is_built"] == 0 && (int)UnitInfo((int)u["unit_id"])["unit_type_id"] == type);

        /// <summary>A condition met: its capital building standing at its level, the player's level, its common science learned.</summary>
        public bool Meets(JsonNode c)
        {
            if (c == null)
                return true;
            int building = (int?)c["capital_building_id"] ?? 0, level = (int?)c["capital_building_level"] ?? 0, science = (int?)c["science_common_id"] ?? 0;
            return (building == 0 || CapitalBuildings.Any(b => (int)b["capital_building_id"] == building && (int)b["level"] >= level))
                && Level >= ((int?)c["user_level"] ?? 0)
                && (science == 0 || ScienceCommon.Any(s => (int)s["science_common_upgrade_id"] == science));
        }

        /// <summary>Units leave the army; those that served (built), when the hospital may take them, lie there wounded.</summary>
        public void LoseUnits(ICollection<int> ids, bool hospital)
        {
            foreach (var unit in Units.Where(u => ids.Contains((int)u["id"])).ToList())
            {
                Units.Remove(unit);
                if (hospital && (int)unit["is_built"] == 1)
                    Hospital.Add(new JsonObject { ["id"] = (int)unit["id"], ["unit_id"] = (int)unit["unit_id"] });
            }
        }
    }

    public partial class Server
    {
        /// <summary>The barracks of each unit type (1 infantry, 2 shooters, 3 cavalry, 4 artillery), as BarrackWindow holds them.</summary>
        static readonly int[] Barracks = { 0, 2, 7, 6, 8 };

        void ArmyCommands()
        {
            commands["unit_create_start"] = UnitCreateStart;
            commands["unit_create_finish"] = UnitCreateFinish;
            commands["unit_create_cancel"] = UnitCreateCancel;
            commands["unit_create_instant"] = UnitCreateInstant;
            commands["unit_remove"] = (u, f) =>
            {
                if (!u.Units.Any(unit => (int)unit["id"] == Int(f["user_unit_id"])))
                    return Error(505, "no such unit");
                u.LoseUnits(new[] { Int(f["user_unit_id"]) }, Int(f["is_possible_hospital"]) == 1);
                return ArmyAnswer(u);
            };
            commands["unit_upgrade"] = UnitUpgrade;
            commands["unit_donate_create"] = DonateUnitCreate;
            commands["unit_donate_remove"] = (u, f) =>
            {
                if (u.DonateUnits.RemoveAll(unit => (int)unit["id"] == Int(f["donate_user_unit_id"])) == 0)
                    return Error(505, "no such unit");
                return new JsonObject { ["user_model"] = u.Model(), ["units_donate"] = User.List(u.DonateUnits) };
            };
            commands["unit_hospital_restoredata"] = HospitalHeal;
        }

        static JsonObject ArmyAnswer(User user) => new JsonObject { ["user_model"] = user.Model(), ["units"] = User.List(user.Units) };

        /// <summary>
        /// A hire starts in the barracks of the unit's type: the unit open, its command points free, the price of its level's
        /// condition paid; it waits behind the queue for the condition's time, shortened by the common science's hire bonus.
        /// </summary>
        JsonObject UnitCreateStart(User user, NameValueCollection form)
        {
            var unit = StaticRow("units", Int(form["unit_id"]));
            var building = user.CapitalBuilding(Int(form["user_building_id"]));
            if (unit == null || building == null || (int)building["level"] == 0 || (int)building["capital_building_id"] != Barracks[(int)unit["unit_type_id"]])
                return Error(501, "no barracks for this unit");
            if (!user.Meets(StaticRow("conditions", (int)unit["unlock_condition_id"])))
                return Error(405, "conditions not met");
            if (user.ArmyCost() + (int)unit["command_points"] > user.CommandPoints())
                return Error(284, "not enough command points");
            var price = StaticRow("conditions", (int)user.UnitLevelInfo((int)unit["id"], user.UnitLevel((int)unit["id"]))["create_condition_id"]);
            if (!user.Pay(new[] { price }))
                return Error(407, "not enough resources");
            long time = (long)Math.Round(((int?)price["time"] ?? 0) * Math.Clamp(1 - CommonBonus(user, HireTimeBonus), 0, 1));
            long start = user.HireQueue((int)unit["unit_type_id"]).Select(u => (long)u["building_timestamp"]).Append(Now).Max();
            user.Units.Add(new JsonObject { ["id"] = user.NextId(), ["unit_id"] = (int)unit["id"], ["is_built"] = 0, ["building_timestamp"] = start + time });
            return ArmyAnswer(user);
        }

        JsonObject InHire(User user, NameValueCollection form) => user.Units.FirstOrDefault(u => (int)u["id"] == Int(form["user_unit_id"]) && (int)u["is_built"] == 0);

        static void Built(JsonObject unit)
        {
            unit["is_built"] = 1;
            unit["building_timestamp"] = 0L;
        }

        /// <summary>A hire whose time is up: the unit joins the army.</summary>
        JsonObject UnitCreateFinish(User user, NameValueCollection form)
        {
            var unit = InHire(user, form);
            if (unit == null || (long)unit["building_timestamp"] > Now)
                return Error(503, "no hire to finish");
            Built(unit);
            return ArmyAnswer(user);
        }

        /// <summary>A hire cancelled: its price comes back, the hires behind it in the queue move up by its time.</summary>
        JsonObject UnitCreateCancel(User user, NameValueCollection form)
        {
            var unit = InHire(user, form);
            if (unit == null)
                return Error(503, "no hire to cancel");
            int unitId = (int)unit["unit_id"];
            long end = (long)unit["building_timestamp"];
            var queue = user.HireQueue((int)StaticRow("units", unitId)["unit_type_id"]).ToList();
            long start = queue.Select(u => (long)u["building_timestamp"]).Where(t => t < end).Append(Now).Max();
            foreach (var behind in queue.Where(u => (long)u["building_timestamp"] > end))
                behind["building_timestamp"] = (long)behind["building_timestamp"] - (end - start);
            user.Units.Remove(unit);
            var price = StaticRow("conditions", (int)user.UnitLevelInfo(unitId, user.UnitLevel(unitId))["create_condition_id"]);
            user.Reward(new JsonObject { ["gold"] = (int?)price["gold"] ?? 0, ["gems"] = (int?)price["gems"] ?? 0, ["donate_currency"] = (int?)price["donate_currency"] ?? 0 });
            return ArmyAnswer(user);
        }

        /// <summary>A barracks' whole queue finished at once, for the crystals its time left costs (unit_instant).</summary>
        JsonObject UnitCreateInstant(User user, NameValueCollection form)
        {
            var building = user.CapitalBuilding(Int(form["user_building_id"]));
            int type = building == null ? 0 : Array.IndexOf(Barracks, (int)building["capital_building_id"]);
            var queue = user.HireQueue(type).ToList();
            if (type <= 0 || queue.Count == 0)
                return Error(503, "no hire to finish");
            long left = queue.Max(u => (long)u["building_timestamp"]) - Now;
            var prices = Static["unit_instant"].AsArray();
            var price = prices.FirstOrDefault(p => left >= (int)p["time_from"] && left <= (int)p["time_to"]) ?? prices.First();
            if (user.DonateCurrency < (int)price["donate_currency"])
                return Error(407, "not enough resources");
            user.DonateCurrency -= (int)price["donate_currency"];
            queue.ForEach(Built);
            return ArmyAnswer(user);
        }

        /// <summary>A unit's next level in the academy: the unit open, the level's upgrade condition met and paid.</summary>
        JsonObject UnitUpgrade(User user, NameValueCollection form)
        {
            var unit = StaticRow("units", Int(form["unit_id"]));
            if (unit == null)
                return Error(501, "no such unit");
            int id = (int)unit["id"], level = user.UnitLevel(id);
            var next = user.UnitLevelInfo(id, level + 1);
            if (next == null)
                return Error(404, "the unit is at its highest level");
            var price = StaticRow("conditions", (int)next["upgrade_condition_id"]);
            if (!user.Meets(StaticRow("conditions", (int)unit["unlock_condition_id"])) || !user.Meets(price))
                return Error(405, "conditions not met");
            if (!user.Pay(new[] { price }))
                return Error(407, "not enough resources");
            user.UnitUpgrades.RemoveAll(u => (int)u["unit_id"] == id);
            user.UnitUpgrades.Add(new JsonObject { ["id"] = user.NextId(), ["unit_id"] = id, ["level"] = level + 1 });
            return new JsonObject { ["user_model"] = user.Model(), ["unit_upgrades"] = User.List(user.UnitUpgrades) };
        }

        /// <summary>A premium unit hired in the embassy for its condition's price; it joins the army at once.</summary>
        JsonObject DonateUnitCreate(User user, NameValueCollection form)
        {
            var unit = StaticRow("donate_units", Int(form["donate_unit_id"]));
            if (unit == null)
                return Error(501, "no such unit");
            if (!user.Pay(new[] { StaticRow("conditions", (int)unit["create_condition_id"]) }))
                return Error(407, "not enough resources");
            user.DonateUnits.Add(new JsonObject { ["id"] = user.NextId(), ["unit_id"] = (int)unit["id"], ["timestamp"] = Now });
            return new JsonObject { ["user_model"] = user.Model(), ["units_donate"] = User.List(user.DonateUnits) };
        }

        /// <summary>
        /// Wounded units (Base64 of "id,id,…", as unit_removemass sends them) healed back into the army: each costs its
        /// hire price times the hospital's rates (unit_hospital_price: the first for gold, the second for provision).
        /// </summary>
        JsonObject HospitalHeal(User user, NameValueCollection form)
        {
            var ids = UnitIds(form);
            var wounded = user.Hospital.Where(u => ids.Contains((int)u["id"])).ToList();
            if (wounded.Count == 0)
                return Error(504, "no such wounded units");
            var rates = Static["unit_hospital_price"].AsArray();
            int Price(string key, int rate) => wounded.Sum(u =>
            {
                var hire = StaticRow("conditions", (int)user.UnitLevelInfo((int)u["unit_id"], user.UnitLevel((int)u["unit_id"]))["create_condition_id"]);
                return (int)Math.Ceiling(((int?)hire[key] ?? 0) * (float)rates[rate]["rate"]);
            });
            if (!user.Pay(new[] { new JsonObject { ["gold"] = Price("gold", 0), ["gems"] = Price("gems", 1) } }))
                return Error(407, "not enough resources");
            foreach (var unit in wounded)
            {
                user.Hospital.Remove(unit);
                user.Units.Add(new JsonObject { ["id"] = (int)unit["id"], ["unit_id"] = (int)unit["unit_id"], ["is_built"] = 1, ["building_timestamp"] = 0L });
            }
            var answer = ArmyAnswer(user);
            answer["units_hospital"] = User.List(user.Hospital);
            return answer;
        }
    }
}
