using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    // The rules of the server stand-in that the quests, the islands, the storyline and the tutorials' rewards rest on,
    // played by players over its commands.
    public class CampaignServerTests : IDisposable
    {
        /// <summary>
        /// A server of its own for each test; Dispose stops it.
        /// </summary>
        readonly GameServer.Server server = Host.Program.StartServer();

        public void Dispose()
        {
            server.Dispose();
        }

        static string Status(JsonNode answer) => (string)answer["status"];

        static int Value(JsonNode answer, string key) => (int)answer["user_model"][key];

        // A quest point each half hour up to the level's five; a quest started for its points, refused without them; a lost
        // one pays nothing and goes; a won one pays and adds its reputation, which opens the next group at its maximum.
        [Fact]
        public void Quest_points_starts_finishes_and_groups()
        {
            // Two wins of 25 reputation reach this maximum and open the next group.
            server.Static["quest_groups"][0]["reputation_max"] = 50;
            OtherPlayer p = new OtherPlayer(server);
            JsonNode state = p.Send("quest_update");
            // A new player holds no quest points yet.
            Assert.Equal(0, Value(state, "quest_point"));
            int Quest(JsonNode s, int id) => (int)s["quests"].AsArray().First(q => (int)q["quest_id"] == id)["id"];
            // Refused: starting needs points.
            Assert.Equal("error", Status(p.Send("quest_start", "user_quest_id", Quest(state, 1).ToString())));

            // 3660 seconds hold two whole half hours: 2 points.
            GameServer.Server.Clock = 3600 + 60;
            Assert.Equal(2, Value(p.Send("quest_update"), "quest_point"));
            // 36000 seconds would be 20 half hours; the cap keeps 5.
            GameServer.Server.Clock = 10 * 3600;
            state = p.Send("quest_update");
            Assert.Equal(5, Value(state, "quest_point"));
            // At the cap the stamp is moved to now; a second of slack for the clock.
            Assert.InRange(GameServer.Server.Now - (long)state["user_model"]["last_quest_point_timestamp"], 0, 1);

            int gold = Value(state, "gold");
            // Quest 2 costs 2 points: 5 - 3.
            Assert.Equal(3, Value(p.Send("quest_start", "user_quest_id", Quest(state, 2).ToString()), "quest_point"));
            // A started quest cannot be started again.
            Assert.Equal("error", Status(p.Send("quest_start", "user_quest_id", Quest(state, 2).ToString())));
            JsonNode lost = p.Send("quest_finish", "user_quest_id", Quest(state, 2).ToString(), "is_win", "0");
            Assert.Equal(gold, Value(lost, "gold"));
            // The lost quest is gone from the list and paid nothing.
            Assert.Equal(new[] { 1 }, lost["quests"].AsArray().Select(q => (int)q["quest_id"]));
            // A finished quest cannot be finished again.
            Assert.Equal("error", Status(p.Send("quest_finish", "user_quest_id", Quest(state, 2).ToString(), "is_win", "1")));

            p.Send("quest_start", "user_quest_id", Quest(state, 1).ToString());
            JsonNode won = p.Send("quest_finish", "user_quest_id", Quest(state, 1).ToString(), "is_win", "1");
            // Quest 1 pays 150 gold and 25 reputation.
            Assert.Equal(gold + 150, Value(won, "gold"));
            Assert.Equal(25, (int)won["quest_groups"][0]["reputation"]);
            Assert.Single(won["quest_groups"].AsArray());
            // Quest 1 stays on offer while the group's reputation is under its maximum.
            Assert.Equal(new[] { 1, 2 }, won["quests"].AsArray().Select(q => (int)q["quest_id"]));
            p.Send("quest_start", "user_quest_id", Quest(won, 1).ToString());
            won = p.Send("quest_finish", "user_quest_id", Quest(won, 1).ToString(), "is_win", "1");
            // 25 + 25 reaches the maximum of 50: group 2 opens and quest 1 is no longer offered.
            Assert.Equal(new[] { 1, 2 }, won["quest_groups"].AsArray().Select(g => (int)g["quest_group_id"]));
            Assert.Equal(new[] { 2, 3, 4 }, won["quests"].AsArray().Select(q => (int)q["quest_id"]));
        }

        // The next island only once its condition city (the last before it) is captured; a storyline answer of a step not
        // before the player's, paid once; a tutorial's reward once its step is done, once, with its reward's squads.
        [Fact]
        public void Islands_storyline_answers_and_tutorial_rewards()
        {
            OtherPlayer p = new OtherPlayer(server);
            // Island 2 is closed until its condition city is taken; island 9 is refused too.
            Assert.Equal("error", Status(p.Send("island_change", "island_id", "2")));
            Assert.Equal("error", Status(p.Send("island_change", "island_id", "9")));
            // Set after the server started: the check reads the data when asked.
            server.Static["islands"][1]["condition_city_id"] = 1;
            JsonNode city = p.Send("city_capture_start", "city_id", "1")["user_city_model"];
            p.Send("city_capture_finish", "user_city_id", city["id"].ToString(), "is_win", "1");
            Assert.Equal(2, Value(p.Send("island_change", "island_id", "2"), "island_id"));

            int gold = Value(p.Send("quest_update"), "gold");
            JsonNode answer = p.Send("storyline_progress", "storyline_result_id", "2");
            // Answer 2 pays 200 gold and is kept in the storyline.
            Assert.Equal(gold + 200, Value(answer, "gold"));
            Assert.Equal(new[] { 2 }, answer["storyline"].AsArray().Select(s => (int)s["storyline_result_id"]));
            // Answer 1 is before the player's step and is refused; 99 is refused too.
            Assert.Equal("error", Status(p.Send("storyline_progress", "storyline_result_id", "1")));
            Assert.Equal("error", Status(p.Send("storyline_progress", "storyline_result_id", "99")));
            // Answer 4 comes after the player's step, so it is taken.
            Assert.Equal("ok", Status(p.Send("storyline_progress", "storyline_result_id", "4")));

            // Doing step 1012 makes the player's tutorial row whose id the reward takes.
            JsonNode steps = p.Send("tutorial_step", "tutorial_step_id", "1012")["tutorial"];
            int done = (int)steps.AsArray().Single(t => (int)t["tutorial_step_id"] == 1012)["id"];
            Assert.Equal("error", Status(p.Send("tutorial_reward", "user_tutorial_id", "999")));
            JsonNode reward = p.Send("tutorial_reward", "user_tutorial_id", done.ToString());
            Assert.Equal(1, (int)reward["tutorial"].AsArray().Single(t => (int)t["id"] == done)["is_rewarded"]);
            // The reward brings three squads.
            Assert.Equal(3, reward["units"].AsArray().Count);
            Assert.Equal(20 + 20, Value(reward, "exp"));
            Assert.Equal("error", Status(p.Send("tutorial_reward", "user_tutorial_id", done.ToString())));
        }
    }
}
