using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The league through the program as the start joins it: the defence editor, a tournament with another player of the
    // server, a fight in the battle scene, the reward.
    public class LeagueTests : ProgramRun
    {
        /// <summary>
        /// A command counts as done once the server controller reports it ready.
        /// </summary>
        static bool Idle(string cmd) => ServerController.Instance.IsCommandReady(cmd);

        [Fact]
        public void DefenceTournamentFightAndReward()
        {
            server = Host.Program.Start(data);
            // The quarters and the shooting range, which open their units.
            ToCapital();
            Build(2, 7);

            // No defence army: message 8, whose button opens the defence editor; three squads placed light its save
            // button, pressed: greyed, the army saved; closing the editor saves it again.
            Interface.Instance.PressLeagueButton();
            WarningWindow message = Interface.Instance.GetMessageWindow(8);
            Assert.True(message.gameObject.activeSelf);
            // Find returns null if the button is renamed, and the test throws here.
            message.transform.Find("EditDefence").GetComponent<Button>().onClick.Invoke();
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && !Interface.Instance.LoadingPanel.activeSelf, 30f));
            Assert.Equal(MainController.MapModes.Editor, MainController.Instance.MapMode);
            PlaceSquads(UnitPanel.Instance.CardsArray.Take(3).ToArray());
            Image save = EditDefenceController.Instance.SaveButton.GetComponent<Image>();
            // The grey material marks the save button as pressed; before saving it must not have
            // it.
            Assert.NotSame(Interface.Instance.GreyMaterial, save.material);
            BattleInterface.Instance.SaveButton();
            Assert.Same(Interface.Instance.GreyMaterial, save.material);
            // Both the three squads and the finished save command are waited for, so the close
            // below starts from a saved army.
            Assert.True(PlayerLoop.RunUntil(() => Player.UserTournamentDefenceUnits.Count == 3 && Idle("tournament_defence_save"), 30f));
            BattleInterface.Instance.CloseEditorBattle();
            // A null battle controller means the editor scene has been left.
            Assert.True(PlayerLoop.RunUntil(() => Player.UserTournamentDefenceUnits.Count == 3 && BattleController.Instance == null, 30f));

            // The league button now opens the join window with the defence army; joining opens the league window.
            Interface.Instance.PressLeagueButton();
            JoinLeagueWindow join = Interface.Instance.LeagueJoinWindow.GetComponent<JoinLeagueWindow>();
            Assert.True(join.gameObject.activeSelf);
            Assert.Equal(3, join.DefUnitList.Count(slot => slot.gameObject.activeSelf));
            join.JoinTournament();
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.LeagueListWindow.activeSelf && Idle("tournament_update"), 30f));

            // Another player of the server saves his defence and joins; the league window, reopened, lists both, its name and timer.
            OtherPlayer other = new OtherPlayer(server);
            other.Send("user_set_name", "name", "Rival");
            // Two squads, matching the two enemy squads waited for when the fight loads.
            other.Send("tournament_defence_save", "units", "1:0:0:0;9:4:0:0");
            other.Send("tournament_join");
            Interface.Instance.PressLeagueButton();
            Assert.True(PlayerLoop.RunUntil(() => LeagueController.Instance.GetMemberCount() == 2, 30f));
            // OrderBy puts false first and keeps order otherwise, so the player's name comes
            // before Rival.
            Assert.Equal(new[] { Player._Name, "Rival" }, LeagueTopList.Instance.CardList.Select(c => ((LeagueCard)c).PlayerName.text).OrderBy(n => n == "Rival"));
            Assert.Equal("Bronze league", MainPanel.Instance.WindowTitle.text);
            LeagueTopWindow window = Interface.Instance.LeagueListWindow.GetComponent<LeagueTopWindow>();
            Assert.True(PlayerLoop.RunUntil(() => window.TimerLabel.text.Length > 0, 5f));
            // Only the timer's end is checked, as two-digit hours, minutes and seconds.
            Assert.Matches(@"\d\d:\d\d:\d\d$", window.TimerLabel.text);

            // Its pages: all leagues (the player's marked), the rewards by place.
            window.PressAllLeagues();
            AllLeaguesWindow all = Interface.Instance.AllLeaguesWindow.GetComponent<AllLeaguesWindow>();
            Assert.Equal("BRONZE LEAGUE", all.LeagueName.text);
            Assert.Equal(new[] { "BRONZE\nLEAGUE", "SILVER\nLEAGUE", "GOLD\nLEAGUE" }, all.MarkList.Select(m => m.LeagueName.text));
            all.Back();
            window.PressInfo();
            // One frame so the announce window fills its list before it is read.
            PlayerLoop.RunFrame();
            LeagueAnnounceWindow announce = Interface.Instance.LeagueAnnonceWindow.GetComponent<LeagueAnnounceWindow>();
            Assert.Equal(server.Static["league"][1]["tourn_win_1_donate_currency"].ToString(), announce.PlaceList[0].GoldLabel.text);
            announce.Back();

            // The fight phase (the tournament started a phase earlier): the league window, refreshed, offers a battle
            // against the rival's defence; the squads placed, the fight runs to its end.
            Assert.True(PlayerLoop.RunUntil(() => Idle("tournament_update"), 30f));
            // Moving the start back by the first phase's length puts the tournament in its fight
            // phase.
            server.MoveTournamentStart(ServerController.UserID, BalanceController.LeaguePhase1Time);
            Interface.Instance.PressLeagueButton();
            Assert.True(PlayerLoop.RunUntil(() => LeagueController.TournamentState == 2 && window.SearchButton.activeSelf, 30f));
            window.PressBattle();
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count == 2, 30f));
            // Ten squads, alternating the first two cards: 0, 1, 0, 1 and so on.
            PlaceSquads(Enumerable.Range(0, 10).Select(i => UnitPanel.Instance.CardsArray[i % 2]).ToArray());
            BattleInterface.Instance.StartBattle();
            Time.timeScale = 5f;
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf && Idle("tournament_fight_finish"), 120f));

            // Won: the victory window names the rival; the trophies of a win; no other member left to attack.
            Assert.Equal("Rival", Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().LeaguePanel.PlayerName.text);
            // Glory holds the player's trophies, here those of one win.
            Assert.Equal((int)BalanceController.Instance.ConstantList["TOURNAMENT_FIGHT_WIN_TROPHIES"], Player.Glory);
            Assert.Equal(0, LeagueController.Instance.GetBattlesLeft());
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();

            // The reward phase: the league window, refreshed, ends the fights; the league button then opens the reward
            // of the first place, collected; the next league is the player's.
            server.MoveTournamentStart(ServerController.UserID, BalanceController.LeaguePhase2Time);
            Interface.Instance.PressLeagueButton();
            Assert.True(PlayerLoop.RunUntil(() => LeagueController.TournamentState == 3 && Idle("tournament_update"), 30f));
            // Pressed again: the first press only refreshed the tournament into its reward phase.
            Interface.Instance.PressLeagueButton();
            LeagueRewardWindow reward = Interface.Instance.LeagueRewardWindow.GetComponent<LeagueRewardWindow>();
            Assert.True(reward.gameObject.activeSelf);
            Assert.Equal("1", reward.RankNumber.text);
            int crystals = Player.DonateCurrency;
            reward.CollectReward();
            Assert.True(PlayerLoop.RunUntil(() => LeagueController.RewardCollected, 30f));
            // The first place's experience brings level 2, with its crystals.
            Assert.Equal(crystals + (int)server.Static["league"][1]["tourn_win_1_donate_currency"] + (int)server.Static["exp_level"][1]["reward_donate_currency"], Player.DonateCurrency);
            Assert.Equal(2, Player.Level);
            Assert.Equal(2, Player.LeagueID);
            Interface.Instance.PressLeagueButton();
            // The join window shows again: the next tournament is not yet joined.
            Assert.True(join.gameObject.activeSelf);
        }
    }
}
