/*
 * Starts the program host on a test data directory, runs frames until login, then checks what the
 * client shows against the server's static data. One test checks the HUD against the level-1 row,
 * the stored user id, the profile name and island 1's cities on the map; the other raises the
 * static version with an extra constant and checks the saved data file and the parsed constant.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start as the program joins it: the server stand-in in-process, the main scene built by host/, frames run.
    public class StartTests : ProgramRun
    {
        [Fact]
        public void FreshInstallRegistersLogsInAndShowsTheServersState()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));

            // A fresh player's HUD should show exactly this level-1 row's rewards.
            JsonNode level = server.Static["exp_level"].AsArray().First(l => (int)l["level"] == 1);
            MainPanel hud = MainPanel.Instance;
            Assert.Equal("1", hud.LevelLabel.text);
            Assert.Equal(level["reward_gold"].ToString(), hud.GoldLabel.text);
            Assert.Equal(level["reward_donate_currency"].ToString(), hud.CrystalLabel.text);
            Assert.Equal(level["reward_gems"].ToString(), hud.ProvisionLabel.text);
            Assert.Equal(PlayerPrefs.GetString("user_id"), ServerController.UserID.ToString());

            // The name the server keeps (its answer to user_set_name) shows in the profile that the HUD opens.
            Interface.Instance.OpenProfileWindow();
            Assert.NotEmpty(Player._Name);
            Assert.Equal(Player._Name, Interface.Instance.ProfileWindow.GetComponent<ProfileWindow>().NameInput.text);

            // Both lists are sorted before comparing, so building order doesn't matter, but a
            // missing or doubled city fails.
            int[] cities = server.Static["islands"].AsArray().First(i => (int)i["id"] == 1)["cities"].AsArray().Select(c => (int)c["id"]).ToArray();
            int[] onMap = MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().Select(b => b.StaticCityID).ToArray();
            Assert.Equal(cities.OrderBy(c => c), onMap.OrderBy(c => c));
        }

        [Fact]
        public void NewerStaticDataIsFetchedParsedAndTheClientLogsIn()
        {
            server = Host.Program.Start(data, s =>
            {
                // A higher version than the client holds makes it fetch the data again.
                s.StaticVersion = 2;
                s.Static["constants"].AsArray().Add(new JsonObject { ["name"] = "START_TEST_CONSTANT", ["value"] = 7 });
            });
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));

            Assert.True(File.Exists(Path.Combine(data, "StaticData.json")));
            // The JSON integer 7 comes back as 7f, so constants are read as floats.
            Assert.Equal(7f, BalanceController.Instance.ConstantList["START_TEST_CONSTANT"]);
        }
    }
}
