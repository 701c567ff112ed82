// Stand-in for the War Spirit game server: the storyline's answers (each pays its reward) and the additional tutorials'
// rewards.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        public List<JsonObject> Storyline = new List<JsonObject>();
    }

    public partial class Server
    {
        void StorylineCommands()
        {
            commands["storyline_progress"] = StorylineProgress;
            commands["tutorial_reward"] = TutorialReward;
        }

        JsonNode StoryResult(int id) => Static["storyline"].AsArray().SelectMany(s => s["results"].AsArray()).FirstOrDefault(r => (int)r["id"] == id);

        /// <summary>
        /// An answer of a storyline step not before the one the player is at (the step its last answer opened, else the
        /// first): its reward is paid and the answer kept.
        /// </summary>
        JsonObject StorylineProgress(User user, NameValueCollection form)
        {
            int id = Int(form["storyline_result_id"]);
            var step = Static["storyline"].AsArray().FirstOrDefault(s => s["results"].AsArray().Any(r => (int)r["id"] == id));
            int at = user.Storyline.Count == 0 ? 1 : (int)StoryResult((int)user.Storyline.Last()["storyline_result_id"])["opening_storyline_id"];
            if (step == null || (int)step["id"] < at)
                return Error(340, "no such answer at this step");
            user.Reward(StaticRow("rewards", (int)StoryResult(id)["reward_id"]));
            user.Storyline.Add(new JsonObject { ["id"] = user.NextId(), ["storyline_result_id"] = id });
            return new JsonObject { ["user_model"] = user.Model(), ["units"] = User.List(user.Units), ["storyline"] = User.List(user.Storyline) };
        }

        /// <summary>The reward of a tutorial step done (its experience and resources, its reward's squads), collected once.</summary>
        JsonObject TutorialReward(User user, NameValueCollection form)
        {
            var done = user.Tutorial.FirstOrDefault(t => (int)t["id"] == Int(form["user_tutorial_id"]));
            var info = done == null ? null : StaticRow("tutorial", (int)done["tutorial_step_id"]);
            if (info == null || (int)done["is_rewarded"] == 1)
                return Error(350, "no tutorial reward to collect");
            done["is_rewarded"] = 1;
            user.Gold += (int)info["reward_gold"];
            user.Gems += (int)info["reward_gems"];
            user.DonateCurrency += (int)info["reward_donate_currency"];
            user.AddExp((int)info["reward_exp"]);
            GiveUnits(user, (int?)StaticRow("rewards", (int)info["reward_id"])?["unit_count"] ?? 0);
            return new JsonObject { ["user_model"] = user.Model(), ["tutorial"] = User.List(user.Tutorial), ["units"] = User.List(user.Units) };
        }
    }
}
