// Stand-in for the War Spirit game server: clans (create, edit, join, leave, members, requests, invites, lists) and
// other players' profiles, answered from the players' state and the static data.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A clan: its settings, its members (role 1 member, 2 elder, 3 co-leader, 4 leader), the requests to join it.</summary>
    public class Clan
    {
        public int Id, JoinType, JoinMinLevel, CountryId, Level = 1, Exp, WarRating;
        public string Name = string.Empty, Description = string.Empty;
        public List<JsonObject> Members = new List<JsonObject>();
        public List<JsonObject> Requests = new List<JsonObject>();
    }

    public partial class User
    {
        public long ClanLeaveTimestamp;
    }

    public partial class Server
    {
        readonly Dictionary<int, Clan> clans = new Dictionary<int, Clan>();
        readonly List<JsonObject> clanInvites = new List<JsonObject>();
        int nextClanId = 1, nextClanRecordId = 1;

        const int Member = 1, Elder = 2, CoLeader = 3, Leader = 4;

        void ClanCommands()
        {
            commands["clan_create"] = ClanCreate;
            commands["clan_edit"] = ClanEdit;
            commands["clan_join"] = ClanJoin;
            commands["clan_leave"] = ClanLeave;
            commands["clan_get_members"] = (u, f) => clans.TryGetValue(Int(f["clan_id"]), out Clan c)
                ? new JsonObject { ["user_model"] = u.Model(), ["clans_list"] = ClanModel(c, true) } : Error(408, "clan not found");
            commands["clan_list"] = (u, f) => new JsonObject
            {
                ["user_model"] = u.Model(),
                ["clans_list"] = new JsonArray(clans.Values.OrderByDescending(ClanGlory).Take((int)Constant("CLANS_IN_TOP_COUNT")).Select(c => (JsonNode)ClanModel(c, false)).ToArray())
            };
            commands["clan_search"] = ClanSearch;
            commands["clan_request_send"] = ClanRequestSend;
            commands["clan_request_get"] = (u, f) => new JsonObject { ["user_model"] = u.Model(), ["clan_requests"] = ClanRequests(u) };
            commands["clan_request_accept"] = (u, f) => ClanRequestAnswer(u, f, true);
            commands["clan_request_decline"] = (u, f) => ClanRequestAnswer(u, f, false);
            commands["clan_invite_send"] = ClanInviteSend;
            commands["clan_invite_get"] = (u, f) => new JsonObject { ["user_model"] = u.Model(), ["clan_invites"] = ClanInvites(u) };
            commands["clan_invite_accept"] = (u, f) => ClanInviteAnswer(u, f, true);
            commands["clan_invite_decline"] = (u, f) => ClanInviteAnswer(u, f, false);
            commands["clan_member_promote"] = (u, f) => ClanMemberChange(u, f, 1);
            commands["clan_member_demote"] = (u, f) => ClanMemberChange(u, f, -1);
            commands["clan_member_kick"] = (u, f) => ClanMemberChange(u, f, 0);
            commands["user_get_profile"] = Profile;
        }

        JsonNode ClanLevel(Clan clan)
        {
            return Static["clan_level"].AsArray().Last(l => (int)l["id"] <= clan.Level);
        }

        /// <summary>A clan's glory: its members' trophies.</summary>
        int ClanGlory(Clan clan)
        {
            return clan.Members.Sum(m => users[(int)m["user_id"]].Trophies);
        }

        JsonObject MemberOf(User user)
        {
            return user.ClanId > 0 ? clans[user.ClanId].Members.First(m => (int)m["user_id"] == user.Id) : null;
        }

        int MyRole(User user)
        {
            return user.ClanId > 0 ? (int)MemberOf(user)["role"] : 0;
        }

        JsonObject ClanModel(Clan clan, bool withMembers)
        {
            var model = new JsonObject
            {
                ["id"] = clan.Id, ["name"] = clan.Name, ["description"] = clan.Description, ["country_id"] = clan.CountryId,
                ["glory"] = ClanGlory(clan), ["join_min_level"] = clan.JoinMinLevel, ["join_type"] = clan.JoinType,
                ["level"] = clan.Level, ["members_count"] = clan.Members.Count, ["exp"] = clan.Exp, ["clan_war_zones_count"] = 0
            };
            if (withMembers)
                model["members"] = new JsonArray(clan.Members.Select(m => (JsonNode)new JsonObject
                {
                    ["member_model"] = m.DeepClone(), ["user_model"] = users[(int)m["user_id"]].Model()
                }).ToArray());
            return model;
        }

        /// <summary>The answer the client reads after a change of its clan: the player and its clan with the members ({} for none).</summary>
        JsonObject ClanAnswer(User user)
        {
            return new JsonObject { ["user_model"] = user.Model(), ["clan_model"] = user.ClanId > 0 ? ClanModel(clans[user.ClanId], true) : new JsonObject() };
        }

        Clan ClanSettings(Clan clan, NameValueCollection form)
        {
            clan.Description = form["description"] ?? string.Empty;
            clan.JoinType = Math.Clamp(Int(form["join_type"]), 1, 3);
            clan.JoinMinLevel = Math.Max(0, Int(form["join_min_level"]));
            clan.CountryId = Int(form["country_id"]);
            return clan;
        }

        /// <summary>Why the player may not enter the clan now (null: it may): already in one, the leave cooldown, the clan full for its level.</summary>
        JsonObject CannotEnter(User user, Clan clan)
        {
            if (clan == null)
                return Error(408, "clan not found");
            if (user.ClanId > 0)
                return Error(401, "already in a clan");
            if (user.ClanLeaveTimestamp > 0 && Now - user.ClanLeaveTimestamp < (int)Constant("CLAN_LEAVE_COOLDOWN"))
                return Error(404, "the clan was left too recently");
            if (clan.Members.Count >= (int)ClanLevel(clan)["members_count"])
                return Error(409, "the clan is full");
            return null;
        }

        void Enter(User user, Clan clan, int role)
        {
            clan.Members.Add(new JsonObject { ["id"] = nextClanRecordId++, ["user_id"] = user.Id, ["clan_id"] = clan.Id, ["role"] = role, ["join_timestamp"] = Now });
            user.ClanId = clan.Id;
            clanInvites.RemoveAll(i => (int)i["user_id"] == user.Id);
            foreach (var other in clans.Values)
                other.Requests.RemoveAll(r => (int)r["user_id"] == user.Id);
        }

        /// <summary>A new clan, its gold price paid; the player leads it.</summary>
        JsonObject ClanCreate(User user, NameValueCollection form)
        {
            string name = (form["name"] ?? string.Empty).Trim();
            var clan = new Clan { Name = name, WarRating = (int)Constant("DEFAULT_CLAN_WAR_CLAN_RATING") };
            var refused = CannotEnter(user, clan);
            if (refused != null)
                return refused;
            if (name.Length < 3 || name.Length > 20)
                return Error(402, "the clan name must have 3 to 20 characters");
            if (clans.Values.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                return Error(403, "the clan name is taken");
            int price = (int)Constant("CLAN_CREATE_GOLD_PRICE");
            if (user.Gold < price)
                return Error(405, "not enough gold");
            user.Gold -= price;
            clan.Id = nextClanId++;
            clans[clan.Id] = ClanSettings(clan, form);
            Enter(user, clan, Leader);
            return ClanAnswer(user);
        }

        JsonObject ClanEdit(User user, NameValueCollection form)
        {
            if (MyRole(user) < Leader)
                return Error(406, "only the leader edits the clan");
            ClanSettings(clans[user.ClanId], form);
            return ClanAnswer(user);
        }

        JsonObject ClanJoin(User user, NameValueCollection form)
        {
            clans.TryGetValue(Int(form["clan_id"]), out Clan clan);
            var refused = CannotEnter(user, clan);
            if (refused != null)
                return refused;
            if (clan.JoinType != 1)
                return Error(410, "the clan is not open");
            if (user.Level < clan.JoinMinLevel)
                return Error(411, "the player's level is too low for the clan");
            Enter(user, clan, Member);
            return ClanAnswer(user);
        }

        /// <summary>The player leaves; the leader only when alone, and the clan ends with its last member.</summary>
        JsonObject ClanLeave(User user, NameValueCollection form)
        {
            if (user.ClanId == 0)
                return Error(412, "not in a clan");
            var clan = clans[user.ClanId];
            if (MyRole(user) == Leader && clan.Members.Count > 1)
                return Error(407, "the leader cannot leave a clan that has members");
            clan.Members.Remove(MemberOf(user));
            if (clan.Members.Count == 0)
                clans.Remove(clan.Id);
            user.ClanId = 0;
            user.ClanLeaveTimestamp = Now;
            return new JsonObject { ["user_model"] = user.Model() };
        }

        /// <summary>The clans that pass the search's filters (a filter of 0 or empty is not applied).</summary>
        JsonObject ClanSearch(User user, NameValueCollection form)
        {
            bool In(int value, string min, string max) => value >= Int(form[min]) && (Int(form[max]) == 0 || value <= Int(form[max]));
            string name = form["name"] ?? string.Empty;
            var found = clans.Values.Where(c => c.Name.Contains(name, StringComparison.OrdinalIgnoreCase)
                && In(c.Level, "min_level", "max_level") && In(ClanGlory(c), "min_glory", "max_glory") && In(c.Members.Count, "min_members", "max_members")
                && (Int(form["join_type"]) == 0 || c.JoinType == Int(form["join_type"]))
                && (Int(form["join_min_level"]) == 0 || c.JoinMinLevel <= Int(form["join_min_level"]))
                && (Int(form["country_id"]) == 0 || c.CountryId == Int(form["country_id"])));
            return new JsonObject { ["user_model"] = user.Model(), ["clans_list"] = new JsonArray(found.Select(c => (JsonNode)ClanModel(c, false)).ToArray()) };
        }

        JsonObject ClanRequestSend(User user, NameValueCollection form)
        {
            clans.TryGetValue(Int(form["target_clan_id"]), out Clan clan);
            var refused = CannotEnter(user, clan);
            if (refused != null)
                return refused;
            if (clan.JoinType == 3)
                return Error(413, "the clan is closed");
            if (!clan.Requests.Any(r => (int)r["user_id"] == user.Id))
                clan.Requests.Add(new JsonObject { ["id"] = nextClanRecordId++, ["clan_id"] = clan.Id, ["user_id"] = user.Id, ["timestamp"] = Now, ["message"] = form["message"] ?? string.Empty });
            return new JsonObject { ["user_model"] = user.Model() };
        }

        JsonArray ClanRequests(User user)
        {
            var requests = user.ClanId > 0 ? clans[user.ClanId].Requests : new List<JsonObject>();
            return new JsonArray(requests.Select(r =>
            {
                var request = r.DeepClone().AsObject();
                request["user_model"] = users[(int)r["user_id"]].Model();
                return (JsonNode)request;
            }).ToArray());
        }

        /// <summary>An elder or higher accepts (the player enters the clan) or declines a request to join the own clan.</summary>
        JsonObject ClanRequestAnswer(User user, NameValueCollection form, bool accept)
        {
            var request = user.ClanId > 0 ? clans[user.ClanId].Requests.FirstOrDefault(r => (int)r["id"] == Int(form["clan_request_id"])) : null;
            if (request == null)
                return Error(414, "no such request");
            if (MyRole(user) < Elder)
                return Error(415, "only an elder or higher answers requests");
            var clan = clans[user.ClanId];
            if (accept)
            {
                var refused = CannotEnter(users[(int)request["user_id"]], clan);
                if (refused != null)
                    return refused;
                Enter(users[(int)request["user_id"]], clan, Member);
            }
            clan.Requests.Remove(request);
            var answer = ClanAnswer(user);
            answer["clan_requests"] = ClanRequests(user);
            return answer;
        }

        JsonObject ClanInviteSend(User user, NameValueCollection form)
        {
            if (user.ClanId == 0)
                return Error(412, "not in a clan");
            if (!users.TryGetValue(Int(form["target_user_id"]), out User target))
                return Error(416, "player not found");
            var refused = CannotEnter(target, clans[user.ClanId]);
            if (refused != null)
                return refused;
            if (!clanInvites.Any(i => (int)i["user_id"] == target.Id && (int)i["clan_id"] == user.ClanId))
                clanInvites.Add(new JsonObject { ["id"] = nextClanRecordId++, ["clan_id"] = user.ClanId, ["user_id"] = target.Id, ["timestamp"] = Now, ["message"] = form["message"] ?? string.Empty });
            return new JsonObject { ["user_model"] = user.Model() };
        }

        JsonArray ClanInvites(User user)
        {
            return new JsonArray(clanInvites.Where(i => (int)i["user_id"] == user.Id && clans.ContainsKey((int)i["clan_id"])).Select(i =>
            {
                var invite = i.DeepClone().AsObject();
                invite["clan_model"] = ClanModel(clans[(int)i["clan_id"]], false);
                return (JsonNode)invite;
            }).ToArray());
        }

        /// <summary>The invited player accepts (enters the clan) or declines an invite.</summary>
        JsonObject ClanInviteAnswer(User user, NameValueCollection form, bool accept)
        {
            var invite = clanInvites.FirstOrDefault(i => (int)i["id"] == Int(form["clan_invite_id"]) && (int)i["user_id"] == user.Id);
            if (invite == null)
                return Error(417, "no such invite");
            if (accept)
            {
                clans.TryGetValue((int)invite["clan_id"], out Clan clan);
                var refused = CannotEnter(user, clan);
                if (refused != null)
                    return refused;
                Enter(user, clan, Member);
            }
            clanInvites.Remove(invite);
            var answer = ClanAnswer(user);
            answer["clan_invites"] = ClanInvites(user);
            return answer;
        }

        /// <summary>
        /// A member of a lower role promoted (step 1) below the own role, within the clan level's co-leaders; demoted (step -1)
        /// down to member; or kicked (step 0).
        /// </summary>
        JsonObject ClanMemberChange(User user, NameValueCollection form, int step)
        {
            var clan = user.ClanId > 0 ? clans[user.ClanId] : null;
            var member = clan?.Members.FirstOrDefault(m => (int)m["id"] == Int(form["clan_member_id"]));
            if (member == null)
                return Error(418, "no such member in the clan");
            int role = (int)member["role"], newRole = role + step;
            if (MyRole(user) <= (step > 0 ? newRole : role) || newRole < Member)
                return Error(419, "the rank does not allow this");
            if (newRole == CoLeader && step > 0 && clan.Members.Count(m => (int)m["role"] == CoLeader) >= (int)ClanLevel(clan)["coleader_count"])
                return Error(420, "no more co-leaders at the clan's level");
            if (step == 0)
            {
                clan.Members.Remove(member);
                users[(int)member["user_id"]].ClanId = 0;
            }
            else
                member["role"] = newRole;
            return ClanAnswer(user);
        }

        /// <summary>Another player's profile: the player, its units, its clan and membership ({} for none).</summary>
        JsonObject Profile(User user, NameValueCollection form)
        {
            if (!users.TryGetValue(Int(form["profile_user_id"]), out User other))
                return Error(416, "player not found");
            var member = MemberOf(other);
            return new JsonObject
            {
                ["user_model"] = other.Model(), ["units"] = User.List(other.Units), ["unit_upgrades"] = new JsonArray(),
                ["clan_model"] = member != null ? ClanModel(clans[other.ClanId], false) : new JsonObject(),
                ["clan_member_model"] = member != null ? member.DeepClone() : new JsonObject()
            };
        }
    }
}
