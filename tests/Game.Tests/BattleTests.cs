using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A city capture through the program as the start joins it: the window's button, the battle scene, the fight, the result.
    public class BattleTests : ProgramRun
    {
        [Fact]
        public void CapturingTheOpenCityFightsTheBattleAndTakesTheCity()
        {
            server = Host.Program.Start(data);
            // Logged in, the island's battle maps downloaded (spinner off).
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            // A fresh player starts in the tutorial: its skip button.
            TutorialEngine.Instance.Skip();
            int gold = Player.Gold;

            // Island 1's open city (no condition city): tap it, then the capture window's button.
            EnterCapture(1);

            // The army placed while the command points last; then the start button.
            BattleController battle = BattleController.Instance;
            PlaceArmy();
            // Start positions, to show later that the squads marched.
            Dictionary<Squad, Vector3> start = battle.AllSquads.ToDictionary(s => s, s => s.transform.position);
            // The result keeps one entry per enemy unit type, compared below.
            int enemyTypes = battle.EnemySquads.Select(s => s.UnitID).Distinct().Count();
            BattleInterface.Instance.StartBattle();
            // Five times speed keeps the fight inside the 120-second wait.
            Time.timeScale = 5f;

            // The squads march and fight until one side is gone; the finish goes to the server and the result shows.
            float moved = 0f;
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                foreach (KeyValuePair<Squad, Vector3> s in start)
                    if (s.Key != null)
                        moved = Math.Max(moved, Vector3.Distance(s.Key.transform.position, s.Value));
                return BattleController.FightFinished;
            }, 120f));
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf, 30f));
            // More than one unit of distance shows a squad marched rather than stood.
            Assert.True(moved > 1f);
            Assert.Equal(1, MainController.LastBattleResult);
            ICollection<BattleDataController.SquadData> enemy = BattleDataController.Instance.EnemyTypedSquadData.Values;
            Assert.Equal(enemyTypes, enemy.Count);
            Assert.Equal(0, enemy.Sum(s => s.AliveCount));
            Assert.True(enemy.Sum(s => s.DamageDealt) > 0);
            Assert.True(BattleDataController.Instance.MyTypedSquadData.Values.Sum(s => s.DamageDealt) > 0);

            // Back on the main scene, the city is captured and its occupation reward paid.
            Assert.True(BattleController.Instance == null);
            // The reward comes from the served data, so the check follows any edit of it.
            JsonNode city = server.Static["islands"].AsArray().SelectMany(i => i["cities"].AsArray()).First(c => (int)c["id"] == 1);
            JsonNode reward = server.Static["rewards"].AsArray().First(r => (int)r["id"] == (int)city["occupation_reward_id"]);
            Assert.Equal(1, BalanceController.Instance.GetCityBalance(1).Captured);
            Assert.Equal(gold + (int)reward["gold"], Player.Gold);
            Assert.Equal(reward["gold"].ToString(), Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().GoldLabel.text);
        }
    }
}
