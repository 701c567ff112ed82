// Stand-in for the War Spirit game server: the commands, each answer computed from the request and the player's state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        Dictionary<string, Func<User, NameValueCollection, JsonObject>> Commands()
        {
            return new Dictionary<string, Func<User, NameValueCollection, JsonObject>>
            {
                ["hi"] = Hi,
                ["register"] = (u, f) => new JsonObject { ["user_id"] = NewUser(nextUserId).Id },
                ["login"] = Login,
                ["user_set_name"] = (u, f) => { u.Name = f["name"]; return new JsonObject { ["user_model"] = u.Model() }; },
                ["city_capture_start"] = CityCaptureStart,
                ["city_capture_finish"] = CityCaptureFinish,
                ["unit_removemass"] = RemoveUnits,
                ["tutorial_step"] = TutorialStep,
                ["city_tax_calculate"] = (u, f) => new JsonObject { ["tax_gold"] = Tax(u, 1), ["tax_gems"] = Tax(u, 2) },
            };
        }

        /// <summary>The tax gathered since the last collection: the income per hour (stat 1 gold, 2 provision) for the hours past.</summary>
        int Tax(User user, int statId)
        {
            return (int)(Income(user, statId) * (Now - user.LastTaxTimestamp) / 3600f);
        }

        /// <summary>A step of the tutorial done: kept once, answered with the whole list.</summary>
        JsonObject TutorialStep(User user, NameValueCollection form)
        {
            int step = Int(form["tutorial_step_id"]);
            if (!user.Tutorial.Any(t => (int)t["tutorial_step_id"] == step))
                user.Tutorial.Add(new JsonObject { ["id"] = user.NextId(), ["tutorial_step_id"] = step, ["is_rewarded"] = 0 });
            return new JsonObject { ["user_model"] = user.Model(), ["tutorial"] = User.List(user.Tutorial) };
        }

        JsonObject Hi(User user, NameValueCollection form)
        {
            if (Int(form["client_version"]) < MinClientVersion)
                return Error(101, "client is outdated");
            if (Int(form["static_version"]) < StaticVersion)
                return Error(102, "static data is outdated");
            if (form["locale_version"] != LocaleVersion())
                return Error(104, "locale is outdated");
            return new JsonObject();
        }

        /// <summary>The version inside the locale files (all languages share one).</summary>
        string LocaleVersion()
        {
            var locale = JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(folder, "locale", "EN.json")));
            return (string)locale["locale_version"];
        }

        User NewUser(int id)
        {
            var user = new User(id, Static);
            users[id] = user;
            nextUserId = Math.Max(nextUserId, id + 1);
            return user;
        }

        /// <summary>Any id logs in: an unknown one (or 0) gets a new player, as the client's dev login expects.</summary>
        JsonObject Login(User ignored, NameValueCollection form)
        {
            int id = Int(form["user_id"]);
            if (!users.TryGetValue(id, out var user))
                user = NewUser(id > 0 ? id : nextUserId);
            user.AuthKey = Guid.NewGuid().ToString("N");
            OfferQuests(user);
            var state = new JsonObject
            {
                ["user_model"] = user.Model(),
                ["user_capital_buildings"] = User.List(user.CapitalBuildings),
                ["user_cities"] = User.List(user.Cities),
                ["user_tournament_defence_units"] = User.List(user.DefenceUnits),
                ["tournament"] = TournamentModel(user),
                ["units"] = User.List(user.Units),
                ["units_donate"] = User.List(user.DonateUnits),
                ["unit_upgrades"] = User.List(user.UnitUpgrades),
                ["tutorial"] = User.List(user.Tutorial),
                ["science_common"] = User.List(user.ScienceCommon),
                ["science_unit"] = User.List(user.ScienceUnit),
                ["magic"] = User.List(user.Magic),
                ["quest_groups"] = User.List(user.QuestGroups),
                ["quests"] = User.List(user.Quests),
                ["rush"] = RushList(user),
                ["storyline"] = User.List(user.Storyline),
                ["daily_bonus"] = User.List(user.DailyBonus),
                ["inapp_chests"] = User.List(user.Chests),
                ["inapp_builder"] = User.List(user.ActiveBuilders()),
                ["units_hospital"] = User.List(user.Hospital),
                ["clan_model"] = user.ClanId > 0 ? ClanModel(clans[user.ClanId], true) : new JsonObject(),
                ["clan_war_rewards"] = ClanWarRewards(user)
            };
            ShopState(user, state);
            ExpeditionState(user, state);
            return new JsonObject { ["auth_key"] = user.AuthKey, ["gamestate"] = state };
        }

        /// <summary>A capture of an open city (its condition city captured, itself not yet) starts: the city is under attack.</summary>
        JsonObject CityCaptureStart(User user, NameValueCollection form)
        {
            int cityId = Int(form["city_id"]);
            var city = City(cityId);
            if (city == null)
                return Error(301, "city not found");
            int condition = (int)city["condition_city_id"];
            if (condition > 0 && !user.Cities.Any(c => (int)c["city_id"] == condition && (int)c["is_under_attack"] == 0))
                return Error(302, "city not open yet");
            var owned = user.Cities.FirstOrDefault(c => (int)c["city_id"] == cityId);
            if (owned != null && (int)owned["is_under_attack"] == 0)
                return Error(303, "city already captured");
            if (owned == null)
            {
                owned = new JsonObject { ["id"] = user.NextId(), ["user_id"] = user.Id, ["city_id"] = cityId, ["capture_timestamp"] = 0, ["buildings"] = new JsonArray() };
                user.Cities.Add(owned);
            }
            owned["is_under_attack"] = 1;
            return new JsonObject { ["user_model"] = user.Model(), ["user_city_model"] = owned.DeepClone() };
        }

        /// <summary>A won capture marks the city captured and gives its occupation reward; a lost one leaves it free.</summary>
        JsonObject CityCaptureFinish(User user, NameValueCollection form)
        {
            var owned = user.Cities.FirstOrDefault(c => (int)c["id"] == Int(form["user_city_id"]));
            if (owned == null || (int)owned["is_under_attack"] == 0)
                return Error(304, "no capture of this city in progress");
            var answer = new JsonObject { ["units_hospital"] = User.List(user.Hospital) };
            if (Int(form["is_win"]) == 1)
            {
                owned["is_under_attack"] = 0;
                owned["capture_timestamp"] = Now;
                user.Reward(StaticRow("rewards", (int)City((int)owned["city_id"])["occupation_reward_id"]));
                answer["user_city_model"] = owned.DeepClone();
            }
            else
                user.Cities.Remove(owned);
            answer["user_model"] = user.Model();
            return answer;
        }

        /// <summary>The unit ids a request sends (Base64 of "id,id,…").</summary>
        static List<int> UnitIds(NameValueCollection form)
        {
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(form["units"] ?? string.Empty)).Split(',').Select(Int).ToList();
        }

        /// <summary>The units sent into a battle leave the army, for the hospital if it may take them.</summary>
        JsonObject RemoveUnits(User user, NameValueCollection form)
        {
            user.LoseUnits(UnitIds(form), Int(form["is_possible_hospital"]) == 1);
            return new JsonObject { ["user_model"] = user.Model(), ["units"] = User.List(user.Units) };
        }
    }
}
