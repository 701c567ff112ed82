// Stand-in for the War Spirit game server: one player's state, kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        public int Id;
        public string AuthKey = System.Guid.NewGuid().ToString("N");
        public string Name = string.Empty;
        public string CountryCode = "EN";
        public int Gold, Gems, DonateCurrency, MagicDust, QuestPoint, Exp, Level = 1, IslandId = 1;
        public int LeagueId, TournamentPoints, Trophies;
        public int ExpeditionExp, ExpeditionLevel = 1, ClanId;
        public long LastTaxTimestamp, LastQuestPointTimestamp;
        public List<JsonObject> CapitalBuildings = new List<JsonObject>();
        public List<JsonObject> Units = new List<JsonObject>();
        public List<JsonObject> Cities = new List<JsonObject>();
        public List<JsonObject> QuestGroups = new List<JsonObject>();
        public List<JsonObject> Tutorial = new List<JsonObject>();
        public List<JsonObject> DailyBonus = new List<JsonObject>();
        public List<JsonObject> Chests = new List<JsonObject>();
        int nextId = 1;
        readonly JsonObject data;

        public int NextId() => nextId++;

        /// <summary>A new player: the resources of level 1, the default capital buildings, one squad of each unit open at level 1.</summary>
        public User(int id, JsonObject data)
        {
            Id = id;
            this.data = data;
            LastTaxTimestamp = LastQuestPointTimestamp = Server.Now;
            var level = data["exp_level"].AsArray().First(l => (int)l["level"] == 1);
            Gold = (int)level["reward_gold"];
            Gems = (int)level["reward_gems"];
            DonateCurrency = (int)level["reward_donate_currency"];
            foreach (var building in data["capital_building"].AsArray())
                if ((int)building["is_default"] == 1)
                    CapitalBuildings.Add(new JsonObject
                    {
                        ["id"] = NextId(), ["user_id"] = id, ["capital_building_id"] = (int)building["id"],
                        ["level"] = 1, ["upgrade_timestamp"] = 0L, ["position_x"] = 0, ["position_y"] = 0
                    });
            var conditions = data["conditions"].AsArray().ToDictionary(c => (int)c["id"]);
            foreach (var unit in data["units"].AsArray())
                if (!conditions.TryGetValue((int)unit["unlock_condition_id"], out var condition) || (int)condition["user_level"] <= Level)
                    Units.Add(new JsonObject { ["id"] = NextId(), ["unit_id"] = (int)unit["id"], ["is_built"] = 1, ["building_timestamp"] = 0 });
            // The first daily bonus runs from the player's creation; the promo and paid chests are not bought yet.
            DailyBonus.Add(new JsonObject { ["id"] = NextId(), ["daily_bonus_id"] = (int)data["daily_bonus"][0]["id"], ["timestamp"] = Server.Now });
            foreach (var chest in data["inapp_chest"].AsArray().Take(2))
                Chests.Add(new JsonObject { ["id"] = NextId(), ["chest_id"] = (int)chest["id"], ["is_purchased"] = 0, ["timestamp"] = 0 });
            NewShopState(data);
            foreach (var group in data["quest_groups"].AsArray())
                if ((int)group["condition_quest_group_id"] == 0)
                    QuestGroups.Add(new JsonObject { ["id"] = NextId(), ["quest_group_id"] = (int)group["id"], ["reputation"] = 0 });
        }

        public JsonObject Model()
        {
            return new JsonObject
            {
                ["id"] = Id, ["name"] = Name, ["country_code"] = CountryCode,
                ["gold"] = Gold, ["gems"] = Gems, ["donate_currency"] = DonateCurrency, ["magic_dust"] = MagicDust,
                ["quest_point"] = QuestPoint, ["exp"] = Exp, ["level"] = Level, ["island_id"] = IslandId,
                ["last_tax_timestamp"] = LastTaxTimestamp, ["last_quest_point_timestamp"] = LastQuestPointTimestamp,
                ["league_id"] = LeagueId, ["tournament_points"] = TournamentPoints, ["trophies"] = Trophies,
                ["command_points"] = CommandPoints(), ["def_command_points"] = CommandPoints(),
                ["expedition_exp"] = ExpeditionExp, ["expedition_level"] = ExpeditionLevel,
                ["clan_leave_timestamp"] = ClanLeaveTimestamp, ["rush_attacker_rating"] = RushAttackerRating, ["rush_defender_rating"] = RushDefenderRating,
                ["rush_battles_won"] = RushBattlesWon, ["rush_battles_loose"] = RushBattlesLoose, ["rush_gold_grabbed_total"] = RushGoldTotal,
                ["rush_gold_grabbed_week"] = GoldThisWeek(), ["rush_cooldown"] = RushCooldown, ["rush_shield_timestamp"] = 0
            };
        }

        /// <summary>The command points the capital gives: the "Command points" stat (9) of its buildings.</summary>
        public int CommandPoints() => (int)CapitalStat(9);

        /// <summary>A stat of the capital (1 gold per hour, 2 provision per hour, 9 command points): its buildings' (of one kind, if given) values at their levels.</summary>
        public float CapitalStat(int statId, int buildingId = 0)
        {
            float sum = 0;
            foreach (var owned in CapitalBuildings.Where(b => buildingId == 0 || (int)b["capital_building_id"] == buildingId))
            {
                var building = data["capital_building"].AsArray().First(b => (int)b["id"] == (int)owned["capital_building_id"]);
                foreach (var level in building["levels"].AsArray().Where(l => (int)l["capital_building_level"] == (int)owned["level"]))
                    sum += level["stats"].AsArray().Where(st => (int)st["capital_building_stat_id"] == statId).Sum(st => (float)st["value"]);
            }
            return sum;
        }

        public static JsonArray List(IEnumerable<JsonObject> items)
        {
            return new JsonArray(items.Select(i => (JsonNode)i.DeepClone()).ToArray());
        }
    }
}
