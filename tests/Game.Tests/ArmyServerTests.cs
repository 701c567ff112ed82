using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    // The rules of the server stand-in that the army, the sciences and the magic rest on, played by a player over its commands.
    public class ArmyServerTests : ServerRun
    {
        // A capital building built at once (free while the player has not finished the tutorial); its id on the server.
        static string Build(OtherPlayer p, int id)
        {
            // First takes the earliest building of this id in the answer's list, so a second
            // building of an id already owned would not be the one returned.
            JsonNode building = p.Send("capital_building_create_start", "capital_building_id", id.ToString(), "position_x", "0", "position_y", "0")["user_capital_buildings"]
                .AsArray().First(b => (int)b["capital_building_id"] == id);
            p.Send("capital_building_create_instant", "user_building_id", building["id"].ToString());
            return building["id"].ToString();
        }

        // Hires wait in their barracks' queue one after the other; a cancel gives the price back and moves the queue up;
        // a hire beyond the command points (error 284, the client's hire limit message) or locked by the player's level is
        // refused; a hire ends only when its time is up, or at once for crystals; only units that served go to the hospital.
        [Fact]
        public void Hire_queue_cancel_instant_limits_and_hospital()
        {
            // The town hall gives 21 command points: the first army (11) and two swordsmen (5 each).
            server.Static["capital_building"][0]["levels"][0]["stats"][0]["value"] = 21f;
            // A new player each test: it starts with the first army and the gold the counts below
            // subtract from.
            OtherPlayer p = new OtherPlayer(server);
            string barracks = Build(p, 2);
            JsonNode first = p.Send("unit_create_start", "unit_id", "1", "user_building_id", barracks);
            JsonNode second = p.Send("unit_create_start", "unit_id", "1", "user_building_id", barracks);
            JsonNode[] queue = second["units"].AsArray().Where(u => (int)u["is_built"] == 0).ToArray();
            // Each hire starts when the one before it ends, so two queued hires of 30 seconds end
            // 30 seconds apart.
            long end1 = (long)queue[0]["building_timestamp"], end2 = (long)queue[1]["building_timestamp"];
            Assert.Equal(30, end2 - end1);
            // A swordsman's hire costs 100 gold.
            Assert.Equal(Value(first, "gold") - 100, Value(second, "gold"));
            // 11 + 5 + 5 = 21 points are spoken for, so a third swordsman finds none left.
            Assert.Equal("284", (string)p.Send("unit_create_start", "unit_id", "1", "user_building_id", barracks)["id"]);
            // The first hire's time is not up yet.
            Assert.Equal("error", Status(p.Send("unit_create_finish", "user_unit_id", queue[0]["id"].ToString())));

            // The cancel refunds the 100 gold: the gold is back to what it was after the first
            // hire.
            JsonNode cancelled = p.Send("unit_create_cancel", "user_unit_id", queue[0]["id"].ToString());
            Assert.Equal(Value(first, "gold"), Value(cancelled, "gold"));
            long now = (long)cancelled["timestamp"];
            // The hire left moves to the front and gets its full 30 seconds from now; 29 allows
            // for a second of clock between.
            Assert.InRange((long)cancelled["units"].AsArray().Single(u => (int)u["is_built"] == 0)["building_timestamp"], now + 29, now + 30);
            Assert.Equal("error", Status(p.Send("unit_create_start", "unit_id", "2", "user_building_id", barracks)));
            // One crystal ends every hire still queued in this barracks.
            JsonNode instant = p.Send("unit_create_instant", "user_building_id", barracks);
            Assert.Equal(Value(cancelled, "donate_currency") - 1, Value(instant, "donate_currency"));
            Assert.All(instant["units"].AsArray(), u => Assert.Equal(1, (int)u["is_built"]));

            // The swordsman lost goes to the hospital; an archer lost while in hire does not.
            JsonNode built = instant["units"].AsArray().Last();
            // Only built units can be wounded into the hospital.
            p.Send("unit_remove", "user_unit_id", built["id"].ToString(), "is_possible_hospital", "1");
            // Building 7 hires unit 9; the answer's last unit is the new hire, still in the queue.
            JsonNode hired = p.Send("unit_create_start", "unit_id", "9", "user_building_id", Build(p, 7))["units"].AsArray().Last();
            Assert.Equal(0, (int)hired["is_built"]);
            p.Send("unit_remove", "user_unit_id", hired["id"].ToString(), "is_possible_hospital", "1");
            // A fresh login reads the hospital back from the server's state.
            JsonNode wounded = p.Send("login", "user_id", p.Id.ToString())["gamestate"]["units_hospital"];
            Assert.Equal(new[] { (int)built["id"] }, wounded.AsArray().Select(u => (int)u["id"]));
        }

        // Unit levels, the sciences and the spells: each learned once, where its building's level allows, for its price.
        [Fact]
        public void Upgrades_once_where_the_buildings_allow_for_their_price()
        {
            // The gold of the first experience level, raised so the prices below never run short.
            server.Static["exp_level"][0]["reward_gold"] = 5000;
            OtherPlayer p = new OtherPlayer(server);
            Build(p, 2);
            // Refused while building 9 is not built.
            Assert.Equal("error", Status(p.Send("unit_upgrade", "unit_id", "1")));
            Build(p, 9);
            JsonNode upgraded = p.Send("unit_upgrade", "unit_id", "1");
            Assert.Equal(2, (int)upgraded["unit_upgrades"].AsArray().Single(u => (int)u["unit_id"] == 1)["level"]);
            // The unit's level 2 is bought; the building's level allows no third.
            Assert.Equal("error", Status(p.Send("unit_upgrade", "unit_id", "1")));

            Build(p, 11);
            // Science 2 is refused at building 11's first level; science 1 is not.
            Assert.Equal("error", Status(p.Send("science_common_upgrade", "science_common_upgrade_id", "2")));
            Assert.Single(p.Send("science_common_upgrade", "science_common_upgrade_id", "1")["science_common"].AsArray());
            Assert.Equal("error", Status(p.Send("science_common_upgrade", "science_common_upgrade_id", "1")));

            Build(p, 10);
            JsonNode learned = p.Send("science_unit_upgrade", "science_unit_upgrade_id", "1");
            // A unit science costs 10 crystals.
            Assert.Equal(Value(upgraded, "donate_currency") - 10, Value(learned, "donate_currency"));
            Assert.Equal("error", Status(p.Send("science_unit_upgrade", "science_unit_upgrade_id", "2")));

            // No building allowing magic stands, so nothing is learned.
            Assert.Equal("error", Status(p.Send("magic_upgrade", "magic_id", "1")));
        }
    }
}
