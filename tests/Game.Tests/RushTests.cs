using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Raids through the program as the start joins it, on another player of the server: the search, the raid battle,
    // the gold, the history and its revenge, the raid leaderboard.
    public class RushTests : ProgramRun
    {
        /// <summary>
        /// The waits use this, so a press is never sent while a search answer is still pending.
        /// </summary>
        static bool Idle() => !Interface.Instance.loadingCircle.Spinner.activeSelf && ServerController.Instance.IsCommandReady("rush_search") && ServerController.Instance.IsCommandReady("rush_research");

        [Fact]
        public void RaidSearchBattleGoldHistoryAndRating()
        {
            server = Host.Program.Start(data);
            // The quarters and the shooting range, which open their units.
            ToCapital();
            Build(2, 7);
            OtherPlayer victim = new OtherPlayer(server);
            victim.Send("user_set_name", "name", "Victim");
            // The first rush row holds the search price and the share of gold a raid takes.
            JsonNode balance = server.Static["rush"][0];

            // The raid window: the player's army; a search for the level's gold finds the victim.
            Interface.Instance.RushWindowState(true);
            RushWindow window = Interface.Instance.RushWindow.GetComponent<RushWindow>();
            // One card for each distinct unit type, not for each squad.
            Assert.Equal(Player.UserUnits.Values.Select(u => u.unitID).Distinct().Count(), window.ArmyCards.Count(c => c.gameObject.activeSelf));
            int gold = Player.Gold;
            window.PressSearch();
            // Found including inactive objects, because the result stays hidden until the search's
            // answer arrives.
            RushOpponent opponent = Interface.Instance.GetComponentsInChildren<RushOpponent>(true).First(o => o.SearchResult);
            Assert.True(PlayerLoop.RunUntil(() => opponent.gameObject.activeSelf, 30f));
            Assert.Equal(gold - (int)balance["condition_gold_search"], Player.Gold);
            Assert.Equal("Victim", opponent.NameLabel.text);
            // The cast truncates: a share of 0.1 would give 150.
            int available = (int)(1500 * (float)balance["reward_gold_limit_percent"]);
            Assert.Equal(available.ToString(), opponent.GoldLabel.text);
            Assert.Equal(new[] { "-10", "10", "20", "30" }, opponent.ReputationLabels.Select(l => l.text));
            Assert.Equal(2, opponent.UnitCards.Count(c => c.gameObject.activeSelf));

            // The next opponent, in the search cooldown, costs crystals; without them the need-resources window shows.
            while (Player.DonateCurrency >= BalanceController.RUSH_RESEARCH_COST)
            {
                int crystals = Player.DonateCurrency;
                opponent.PressNext();
                Assert.True(PlayerLoop.RunUntil(() => Player.DonateCurrency == crystals - BalanceController.RUSH_RESEARCH_COST && Idle(), 30f));
            }
            // With too few crystals the window shows at once, with no answer awaited.
            opponent.PressNext();
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);

            // The attack: a raid battle against the victim's army, won; his gold available moves to the player.
            gold = Player.Gold;
            opponent.PressAttack();
            // The victim's two squads must be on the map before any are placed.
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count == 2, 30f));
            // Ten squads, taking the first two cards in turn.
            PlaceSquads(Enumerable.Range(0, 10).Select(i => UnitPanel.Instance.CardsArray[i % 2]).ToArray());
            BattleInterface.Instance.StartBattle();
            Time.timeScale = 5f;
            // The victory window shows the gold the finish's answer paid.
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf, 120f));
            Assert.Equal(gold + available, Player.Gold);
            Assert.Equal(available.ToString(), Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().GoldLabel.text);
            // The victim's gold as the server now holds it.
            Assert.Equal(1500 - available, (int)victim.Send("rush_list")["user_model"]["gold"]);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();

            // The victim raids back and wins; the player's history holds both raids, the latest (lost) open to revenge.
            int taken = (int)(Player.Gold * (float)balance["reward_gold_limit_percent"]);
            // The victim searches first, then reports a three-star win against the player.
            victim.Send("rush_search");
            victim.Send("rush_fight_finish", "opponent_id", ServerController.UserID.ToString(), "is_win", "1", "stars_count", "3");
            Interface.Instance.RushWindowState(true);
            window.PressHistory();
            // The list keeps inactive entries, so only the active ones are counted.
            RushOpponent[] history = Interface.Instance.GetComponentsInChildren<RushHistory>(true)[0].GetComponentsInChildren<RushOpponent>(true);
            Assert.True(PlayerLoop.RunUntil(() => history.Count(h => h.gameObject.activeSelf) == 2, 30f));
            RushOpponent[] shown = history.Where(h => h.gameObject.activeSelf).ToArray();
            // Only the raid the player lost offers revenge.
            RushOpponent won = shown.Single(h => !h.RevengeButton.activeSelf), lost = shown.Single(h => h.RevengeButton.activeSelf);
            Assert.Equal(new[] { "Victim", "Victim" }, new[] { won.NameLabel.text, lost.NameLabel.text });
            Assert.Equal(available.ToString(), won.GoldLabel.text);
            lost.PressRevenge();
            // Revenge reuses the search's opponent panel.
            Assert.True(PlayerLoop.RunUntil(() => opponent.gameObject.activeSelf && Idle(), 30f));
            Assert.Equal("Victim", opponent.NameLabel.text);

            // The raid leaderboard of the week: the player, who took more (the victim a tenth of the gold left after the builds), then the victim.
            opponent.Close();
            Interface.Instance.RushWindowState(true);
            window.OpenRating();
            // The board fills after its answer arrives, so the first line is awaited.
            Assert.True(PlayerLoop.RunUntil(() => window.RatingLines[0].text.Length > 0, 30f));
            Assert.True(window.RatingLines[0].gameObject.activeInHierarchy);
            // Each line is "rank. name", two spaces, then the gold.
            Assert.Equal(new[] { "1. " + Player._Name + "  " + available, "2. Victim  " + taken }, window.RatingLines.Where(l => l.gameObject.activeSelf).Select(l => l.text));
        }
    }
}
