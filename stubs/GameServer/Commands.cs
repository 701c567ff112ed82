// Stand-in for the War Spirit game server: the commands, each answer computed from the request and the player's state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        readonly Dictionary<string, List<JsonObject>> chats = new Dictionary<string, List<JsonObject>>();

        Dictionary<string, Func<User, NameValueCollection, JsonObject>> Commands()
        {
            return new Dictionary<string, Func<User, NameValueCollection, JsonObject>>
            {
                ["hi"] = Hi,
                ["register"] = (u, f) => new JsonObject { ["user_id"] = NewUser(nextUserId).Id },
                ["login"] = Login,
                ["user_set_name"] = (u, f) => { u.Name = f["name"]; return new JsonObject { ["user_model"] = u.Model() }; },
                ["chat_global_get"] = (u, f) => Chat("global"),
                ["chat_locale_get"] = (u, f) => Chat(f["locale"]),
                ["clan_war_status"] = (u, f) => new JsonObject { ["user_model"] = u.Model(), ["clan_war_phase"] = 0 },
            };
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
            var state = new JsonObject
            {
                ["user_model"] = user.Model(),
                ["user_capital_buildings"] = User.List(user.CapitalBuildings),
                ["user_cities"] = User.List(user.Cities),
                ["user_tournament_defence_units"] = new JsonArray(),
                ["units"] = User.List(user.Units),
                ["units_donate"] = new JsonArray(),
                ["unit_upgrades"] = new JsonArray(),
                ["tutorial"] = User.List(user.Tutorial),
                ["science_common"] = new JsonArray(),
                ["science_unit"] = new JsonArray(),
                ["magic"] = new JsonArray(),
                ["quest_groups"] = User.List(user.QuestGroups),
                ["quests"] = new JsonArray(),
                ["rush"] = new JsonObject { ["attacks"] = new JsonArray(), ["defends"] = new JsonArray() },
                ["storyline"] = new JsonArray(),
                ["daily_bonus"] = new JsonArray(new JsonObject { ["id"] = 1, ["daily_bonus_id"] = 1, ["timestamp"] = Now }),
                ["inapp_chests"] = new JsonArray(
                    new JsonObject { ["id"] = 1, ["chest_id"] = 1, ["is_purchased"] = 0, ["timestamp"] = 0 },
                    new JsonObject { ["id"] = 2, ["chest_id"] = 2, ["is_purchased"] = 0, ["timestamp"] = 0 }),
                ["inapp_builder"] = new JsonArray(),
                ["units_hospital"] = new JsonArray()
            };
            return new JsonObject { ["auth_key"] = user.AuthKey, ["gamestate"] = state };
        }

        JsonObject Chat(string channel)
        {
            if (!chats.TryGetValue(channel ?? string.Empty, out var messages))
                messages = new List<JsonObject>();
            return new JsonObject { ["messages"] = User.List(messages) };
        }
    }
}
