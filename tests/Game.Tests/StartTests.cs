using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start as the program joins it: the server stand-in in-process, the main scene built by host/, frames run.
    public class StartTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "warspirit-start-" + Guid.NewGuid().ToString("N"));
        readonly string dataBefore = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        readonly List<Action> restore = new List<Action>();
        GameServer.Server server;

        public StartTests()
        {
            PlayerLoop.Reset();
            SaveStatics();
            // As in a fresh process: no name, no level yet.
            Player._Name = string.Empty;
            Player.Level = 0;
        }

        // A whole run changes much of the game's static state: it is put back after the test, for the tests that follow.
        void SaveStatics()
        {
            foreach (Type type in typeof(ServerController).Assembly.GetTypes())
                foreach (FieldInfo f in type.ContainsGenericParameters ? new FieldInfo[0] : type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral)
                        continue;
                    object value = f.GetValue(null);
                    if (!f.IsInitOnly)
                        restore.Add(() => f.SetValue(null, value));
                    if (value is IDictionary map)
                    {
                        List<DictionaryEntry> entries = new List<DictionaryEntry>();
                        foreach (DictionaryEntry e in map)
                            entries.Add(e);
                        restore.Add(() => { map.Clear(); foreach (DictionaryEntry e in entries) map[e.Key] = e.Value; });
                    }
                    else if (value is IList list && !list.IsFixedSize)
                    {
                        object[] items = list.Cast<object>().ToArray();
                        restore.Add(() => { list.Clear(); foreach (object item in items) list.Add(item); });
                    }
                }
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            restore.ForEach(r => r());
            Host.Program.DropDestroyedHandlers();
            server?.Dispose();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataBefore);
            Directory.Delete(data, true);
        }

        // Logged in (loading panel hidden), the name the server gave set, and no request pending (spinner off).
        bool LoggedIn()
        {
            return !Interface.Instance.LoadingPanel.activeSelf && Player._Name.Length > 0 && !Interface.Instance.loadingCircle.Spinner.activeSelf;
        }

        [Fact]
        public void FreshInstallRegistersLogsInAndShowsTheServersState()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));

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

            int[] cities = server.Static["islands"].AsArray().First(i => (int)i["id"] == 1)["cities"].AsArray().Select(c => (int)c["id"]).ToArray();
            int[] onMap = MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().Select(b => b.StaticCityID).ToArray();
            Assert.Equal(cities.OrderBy(c => c), onMap.OrderBy(c => c));
        }

        [Fact]
        public void NewerStaticDataIsFetchedParsedAndTheClientLogsIn()
        {
            server = Host.Program.Start(data, s =>
            {
                s.StaticVersion = 2;
                s.Static["constants"].AsArray().Add(new JsonObject { ["name"] = "START_TEST_CONSTANT", ["value"] = 7 });
            });
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));

            Assert.True(File.Exists(Path.Combine(data, "StaticData.json")));
            Assert.Equal(7f, BalanceController.Instance.ConstantList["START_TEST_CONSTANT"]);
        }
    }
}
