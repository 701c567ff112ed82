using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A run of the program as the start joins it: the server stand-in in-process, a temporary persistent folder, the main
    // scene built by host/, frames run; afterwards the game's static state is put back for the tests that follow.
    public abstract class ProgramRun : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder, which Dispose deletes with everything in it.
        /// </summary>
        protected readonly string data = Path.Combine(Path.GetTempPath(), "warspirit-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so that Dispose can restore the variable.
        /// </summary>
        readonly string dataBefore = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        readonly List<Action> restore = new List<Action>();
        protected GameServer.Server server;

        protected ProgramRun()
        {
            // The loop is reset before the statics are saved, so the saved values are the ones
            // from before this run.
            PlayerLoop.Reset();
            SaveStatics();
            // As in a fresh process: no name, no level yet.
            Player._Name = string.Empty;
            Player.Level = 0;
        }

        // A whole run changes much of the game's static state: it is put back after the test, for the tests that follow.
        void SaveStatics()
        {
            // Open generic types are skipped, because their static fields cannot be read without
            // type arguments.
            foreach (Type type in typeof(ServerController).Assembly.GetTypes())
                foreach (FieldInfo f in type.ContainsGenericParameters ? new FieldInfo[0] : type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral)
                        continue;
                    object value = f.GetValue(null);
                    // Readonly fields are not set back; only their contents are restored. For a
                    // settable field, the reference is put back first and the contents refilled
                    // after, in the order the actions were added.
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
            // Handlers left by objects destroyed in the run are dropped, so they do not fire in
            // the next test.
            Host.Program.DropDestroyedHandlers();
            server?.Dispose();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataBefore);
            Directory.Delete(data, true);
        }

        // A returning player who finished the tutorial (its steps stored on the server: speed-ups are paid), logged in
        // again; the capital map shown.
        protected void ToCapital()
        {
            // The server must already have been started by the caller.
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.MyTutorials.ContainsKey(320), 10f));
            // After the restart, the finished tutorial comes from the server rather than from the
            // state of this run.
            Restart();
            Interface.Instance.ToCapitalMap();
            Wait();
        }

        // Capital buildings built by the game's path: each one's place on the capital map tapped, its build button, the
        // building window's build; tapped again in its last minutes (sped up for free) until it stands.
        protected static void Build(params int[] ids)
        {
            foreach (int id in ids)
            {
                // Places are keyed "id.0": the building's first place.
                CapitalBuildingObject place = CapitalController.Instance.capitalBuildingObjects[id + ".0"];
                place.ShowBuilding();
                CapitalMap.Instance.BuildButtons.GetComponent<BuildButtons>().Build();
                CapitalBuildingWindow.Instance.Build();
                // An UpgradeTime above zero shows the build was accepted and is under way. Tapping
                // earlier would not speed anything up.
                Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(id)?.UpgradeTime > 0, 10f));
                place.ShowBuilding();
                Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(id).Level == 1 && CapitalController.Instance.GetBuilding(id).UpgradeTime == 0, 10f));
            }
        }

        // The battle scene loaded, its enemies there.
        protected static void BattleLoaded()
        {
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count > 0, 30f));
        }

        protected static Building City(int id) => MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().First(b => b.StaticCityID == id);

        // A city's capture begun from the world map: the city tapped, the capture window's button; the battle scene loaded.
        protected static void EnterCapture(int cityId)
        {
            City(cityId).OnPress();
            Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>().PressCapture();
            BattleLoaded();
        }

        // Each card tapped, then the field inside the player's zone, while the command points last.
        protected static void PlaceArmy()
        {
            Vector3 zone = PlayerZone.Instance.ZoneRect.transform.position;
            // placed also advances on skipped cards, so x cycles -4, -2, 0, 2, 4 by attempt. The
            // loop ends only when no card is affordable, which rests on the subtraction below.
            for (int placed = 0; UnitPanel.Instance.CardsArray.Any(c => UnitPanel.Instance.HasPointsForCurrentSquad(c.UnitID)); placed++)
            {
                UnitPanelCard card = UnitPanel.Instance.CardsArray[placed % UnitPanel.Instance.CardsArray.Length];
                if (!UnitPanel.Instance.HasPointsForCurrentSquad(card.UnitID))
                    continue;
                card.CardButton.onClick.Invoke();
                BattleInterface.Instance.CreateSquad(zone + new Vector3(-4f + 2f * (placed % 5), 0f, 0f), BattleInterface.Instance.SquadSelected, Vector3.zero, false);
                BattleController.Instance.SubstractArmyPoints(card.Cost);
            }
        }

        // The battle fought with the army placed, until its result shows on the main scene: a victory.
        protected static void WinBattle()
        {
            PlaceArmy();
            BattleInterface.Instance.StartBattle();
            // The time scale stays at 5 after return; callers that go on set it back.
            Time.timeScale = 5f;
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf || Interface.Instance.LoseWindow.activeSelf, 120f));
            Assert.True(Interface.Instance.VictoryWindow.activeSelf);
        }

        // Squads placed in the player's zone from the unit cards, as the cards are tapped and the field touched.
        protected static void PlaceSquads(UnitPanelCard[] cards)
        {
            Vector3 zone = PlayerZone.Instance.ZoneRect.transform.position;
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].CardButton.onClick.Invoke();
                // Five squads per row, rows 2 apart. Card 7 goes at (-4 + 2·2, 0, 2·1) = (0, 0, 2)
                // from the zone.
                BattleInterface.Instance.CreateSquad(zone + new Vector3(-4f + 2f * (i % 5), 0f, 2f * (i / 5)), BattleInterface.Instance.SquadSelected, Vector3.zero, false);
                BattleController.Instance.SubstractArmyPoints(cards[i].Cost);
            }
        }

        // The requests sent are answered (the spinner off).
        protected static void Wait()
        {
            // One frame first lets a request just sent raise the spinner before the wait checks
            // that it is off.
            PlayerLoop.RunFrame();
            Assert.True(PlayerLoop.RunUntil(() => !Interface.Instance.loadingCircle.Spinner.activeSelf, 10f));
        }

        // The next start of the program, once the requests sent are answered (the server keeps what they did): a fresh
        // process's state, the same server and saved data; logged in again.
        protected void Restart()
        {
            Wait();
            PlayerLoop.Reset();
            // Cleared after the restore, as in the constructor, so LoggedIn waits for the name the
            // server sends.
            restore.ForEach(r => r());
            Player._Name = string.Empty;
            Player.Level = 0;
            // No language loaded yet, whatever a rule test left.
            typeof(ServerController).GetField("LanguageLoaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Host.Program.DropDestroyedHandlers();
            Host.Program.LoadMain();
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
        }

        // Logged in (loading panel hidden), the name the server gave set, and no request pending (spinner off).
        protected bool LoggedIn()
        {
            // The name is blank until the server sets it, because the constructor and Restart
            // clear it.
            return !Interface.Instance.LoadingPanel.activeSelf && Player._Name.Length > 0 && !Interface.Instance.loadingCircle.Spinner.activeSelf;
        }
    }
}
