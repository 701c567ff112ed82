// Stand-in for the War Spirit game server: the global, country and clan chats, their last messages kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The messages kept (and answered) per channel.</summary>
        const int ChatKept = 50;
        readonly Dictionary<string, List<JsonObject>> chats = new Dictionary<string, List<JsonObject>>();

        void ChatCommands()
        {
            commands["chat_global_get"] = (u, f) => Chat("global");
            commands["chat_global_send"] = (u, f) => ChatSend(u, "global", f["message"]);
            commands["chat_locale_get"] = (u, f) => Chat("locale " + f["locale"]);
            commands["chat_locale_send"] = (u, f) => ChatSend(u, "locale " + f["locale"], f["message"]);
            commands["chat_clan_get"] = (u, f) => u.ClanId > 0 ? Chat("clan " + u.ClanId) : Error(412, "not in a clan");
            commands["chat_clan_send"] = (u, f) => u.ClanId > 0 ? ChatSend(u, "clan " + u.ClanId, f["message"]) : Error(412, "not in a clan");
        }

        JsonObject Chat(string channel)
        {
            chats.TryGetValue(channel, out var messages);
            return new JsonObject { ["messages"] = User.List(messages ?? new List<JsonObject>()) };
        }

        /// <summary>
        /// A message from the player, with its name, league and clan; its timestamp (the client's key of a message) is the
        /// time in milliseconds, after the channel's last one.
        /// </summary>
        JsonObject ChatSend(User user, string channel, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return Error(430, "empty message");
            if (!chats.TryGetValue(channel, out var messages))
                chats[channel] = messages = new List<JsonObject>();
            double time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            if (messages.Count > 0)
                time = Math.Max(time, (double)messages[messages.Count - 1]["timestamp"] + 0.001);
            var member = MemberOf(user);
            messages.Add(new JsonObject
            {
                ["timestamp"] = time, ["message"] = text,
                ["user_model"] = new JsonObject { ["id"] = user.Id, ["name"] = user.Name, ["league_id"] = user.LeagueId },
                ["clan_model"] = member == null ? new JsonObject()
                    : new JsonObject { ["id"] = user.ClanId, ["name"] = clans[user.ClanId].Name, ["role"] = (int)member["role"] }
            });
            if (messages.Count > ChatKept)
                messages.RemoveAt(0);
            return Chat(channel);
        }
    }
}
