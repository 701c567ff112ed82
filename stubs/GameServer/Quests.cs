// Stand-in for the War Spirit game server: quests (the open quest groups' quests, started for quest points, finished with
// their reward and reputation, which opens the next group) and the quest points that come back over time.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        public List<JsonObject> Quests = new List<JsonObject>();
    }

    public partial class Server
    {
        void QuestCommands()
        {
            commands["quest_update"] = (u, f) => QuestState(u);
            commands["quest_start"] = QuestStart;
            commands["quest_finish"] = QuestFinish;
        }

        JsonObject QuestState(User user)
        {
            OfferQuests(user);
            return new JsonObject { ["user_model"] = user.Model(), ["quest_groups"] = User.List(user.QuestGroups), ["quests"] = User.List(user.Quests) };
        }

        /// <summary>The quest points come back; each open group that has no quest left offers its quests again (at most gen_quests_max).</summary>
        void OfferQuests(User user)
        {
            QuestPoints(user);
            foreach (var group in user.QuestGroups)
            {
                var info = StaticRow("quest_groups", (int)group["quest_group_id"]);
                if (user.Quests.Any(q => (int)q["quest_group_id"] == (int)info["id"]))
                    continue;
                foreach (var quest in info["quests"].AsArray().Take((int)info["gen_quests_max"]))
                {
                    var reward = StaticRow("rewards", (int)quest["reward_id"]);
                    user.Quests.Add(new JsonObject
                    {
                        ["id"] = user.NextId(), ["quest_id"] = (int)quest["id"], ["quest_group_id"] = (int)info["id"], ["is_in_progress"] = 0,
                        ["reward_gold"] = (int?)reward?["gold"] ?? 0, ["reward_gems"] = (int?)reward?["gems"] ?? 0
                    });
                }
            }
        }

        /// <summary>
        /// A quest point comes back each QUEST_POINTS_GENERATION_PERIOD up to the limit of the player's level (the first
        /// limit whose level is not below it, as the client reads it); a full player's period starts again from now.
        /// </summary>
        void QuestPoints(User user)
        {
            long period = (long)Constant("QUEST_POINTS_GENERATION_PERIOD");
            int limit = Static["quest_points"].AsArray().Where(l => user.Level <= (int)l["user_level"]).Select(l => (int)l["quest_points_limit"]).DefaultIfEmpty(1).First();
            long periods = (Now - user.LastQuestPointTimestamp) / period;
            if (user.QuestPoint < limit)
            {
                user.QuestPoint = (int)Math.Min(limit, user.QuestPoint + periods);
                user.LastQuestPointTimestamp += periods * period;
            }
            if (user.QuestPoint >= limit)
                user.LastQuestPointTimestamp = Now;
        }

        /// <summary>An offered quest starts: its condition (quest points) is paid.</summary>
        JsonObject QuestStart(User user, NameValueCollection form)
        {
            var quest = user.Quests.FirstOrDefault(q => (int)q["id"] == Int(form["user_quest_id"]));
            if (quest == null || (int)quest["is_in_progress"] == 1)
                return Error(320, "no such quest to start");
            QuestPoints(user);
            var info = Static["quest_groups"].AsArray().SelectMany(g => g["quests"].AsArray()).First(q => (int)q["id"] == (int)quest["quest_id"]);
            if (!user.Pay(new[] { StaticRow("conditions", (int)info["condition_id"]) }))
                return Error(321, "not enough quest points");
            quest["is_in_progress"] = 1;
            return new JsonObject { ["user_model"] = user.Model(), ["user_quest_model"] = quest.DeepClone() };
        }

        /// <summary>
        /// A quest in progress ends and leaves the list; a won one pays its reward and adds its reputation bonus to its
        /// group, and a group that reaches its reputation_max opens the groups that follow it.
        /// </summary>
        JsonObject QuestFinish(User user, NameValueCollection form)
        {
            var quest = user.Quests.FirstOrDefault(q => (int)q["id"] == Int(form["user_quest_id"]));
            if (quest == null || (int)quest["is_in_progress"] == 0)
                return Error(322, "no quest of this id in progress");
            user.Quests.Remove(quest);
            if (Int(form["is_win"]) == 1)
            {
                var info = Static["quest_groups"].AsArray().SelectMany(g => g["quests"].AsArray()).First(q => (int)q["id"] == (int)quest["quest_id"]);
                user.Reward(StaticRow("rewards", (int)info["reward_id"]));
                var group = user.QuestGroups.First(g => (int)g["quest_group_id"] == (int)quest["quest_group_id"]);
                group["reputation"] = (int)group["reputation"] + (int)info["reputation_bonus"];
                if ((int)group["reputation"] >= (int)StaticRow("quest_groups", (int)quest["quest_group_id"])["reputation_max"])
                    foreach (var next in Static["quest_groups"].AsArray().Where(g => (int)g["condition_quest_group_id"] == (int)quest["quest_group_id"]))
                        if (!user.QuestGroups.Any(g => (int)g["quest_group_id"] == (int)next["id"]))
                            user.QuestGroups.Add(new JsonObject { ["id"] = user.NextId(), ["quest_group_id"] = (int)next["id"], ["reputation"] = 0 });
            }
            return QuestState(user);
        }
    }
}
