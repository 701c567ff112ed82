using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A clan war through the program as the start joins it: registration, the match, a fight, the reward at the war's end.
    public class ClanWarTests : ClanRun
    {
        /// <summary>
        /// Reads a number from the constants table by name; First throws when no row has the name,
        /// so a renamed constant fails the test instead of giving zero.
        /// </summary>
        int Constant(string name)
        {
            return (int)server.Static["constants"].AsArray().First(c => (string)c["name"] == name)["value"];
        }

        [Fact]
        public void TwoClansRegisterAreMatchedFightAndAreRewarded()
        {
            // The quarters, which open their units for a battle against a player.
            server = Host.Program.Start(data);
            ToCapital();
            Build(2);

            // No clan: the clan war button shows the game's message.
            Interface.Instance.PressClanWar();
            Assert.Equal("You are not in a clan", Interface.Instance.GetMessageWindow(1).MessageText.text);

            // The player's clan and another clan of two members, registered by its leader.
            CreateClan("Red Foxes", "Quick and sly");
            OtherPlayer enemy = ClanLeader("Blue Bears", 1);
            // A new player joins the clan by the id of the first search result, which makes the
            // two enemy members checked once the clans are matched.
            new OtherPlayer(server).Send("clan_join", "clan_id", enemy.Send("clan_search", "name", "Blue Bears")["clans_list"][0]["id"].ToString());
            enemy.Send("clan_war_join");

            // The war list in the registration phase: the player's clan joins.
            Interface.Instance.PressClanWar();
            Wait();
            ClanWarListWindow list = Interface.Instance.ClanWarList.GetComponent<ClanWarListWindow>();
            Assert.Equal("1", list.PhaseNumber.text);
            Assert.True(list.JoinWarPanel.activeSelf);
            list.JoinClanWar();
            Wait();
            Assert.False(list.JoinWarPanel.activeSelf);
            string rating = Constant("DEFAULT_CLAN_WAR_CLAN_RATING").ToString();
            // Only active elements count, and the names are sorted so the list's own order does
            // not matter; both clans start at the default rating.
            Assert.Equal(new[] { "Blue Bears " + rating, "Red Foxes " + rating }, list.WarList.ContentGroups[0].ElementsList.Where(e => e.gameObject.activeSelf).Cast<ClanWarElement>().Select(e => e.Clan1Name.text + " " + e.LeaguePoints.text).OrderBy(n => n).ToArray());

            // The fight phase: matched with the other clan; the war window shows both clans and their members.
            server.MoveClanWarStart(Constant("CLAN_WAR_PHASE_SEARCH"));
            Interface.Instance.PressClanWar();
            Wait();
            Assert.Equal("Blue Bears", list.EnemyClanName.text);
            list.ToWarMain();
            Wait();
            ClanWarWindow war = Interface.Instance.ClanWarMain.GetComponent<ClanWarWindow>();
            Assert.Equal("Blue Bears", war.EnemyClanName.text);
            Assert.Equal("0:0", war.Scores.text);
            Assert.Equal(2, ClanWarController.Instance.Clan2MemberList.Count);

            // A battle against a member of the other clan, fought to its end: the result, the gold paid (on the victory
            // window), the glory and the match's score.
            int goldBefore = Player.Gold;
            war.StartBattle();
            BattleLoaded();
            Vector3 zone = PlayerZone.Instance.ZoneRect.transform.position;
            // Only cards the squad's points still cover; each placed card's cost is taken off, so
            // the next card is checked against what is left.
            foreach (UnitPanelCard card in UnitPanel.Instance.CardsArray.Where(c => UnitPanel.Instance.HasPointsForCurrentSquad(c.UnitID)))
            {
                card.CardButton.onClick.Invoke();
                BattleInterface.Instance.CreateSquad(zone, BattleInterface.Instance.SquadSelected, Vector3.zero, false);
                BattleController.Instance.SubstractArmyPoints(card.Cost);
            }
            BattleInterface.Instance.StartBattle();
            // The fight runs at five times speed, so the 120 seconds waited are game time well
            // beyond that.
            Time.timeScale = 5f;
            Assert.True(PlayerLoop.RunUntil(() => BattleController.FightFinished, 120f));
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf || Interface.Instance.LoseWindow.activeSelf, 30f));
            Wait();
            // The first battle row holds the reward ids and the glory; the test takes it as the
            // one this battle uses.
            JsonNode row = server.Static["clan_war_battle"][0];
            bool won = MainController.LastBattleResult == 1;
            // The reward row is picked by the win or lose reward id of that battle row, and its
            // gold is what the player must gain.
            int paid = (int)server.Static["rewards"].AsArray().First(r => (int)r["id"] == (int)row[won ? "win_reward_id" : "lose_reward_id"])["gold"];
            Assert.Equal(goldBefore + paid, Player.Gold);
            // Only a win is checked for the label, which sits on the victory window.
            if (won)
                Assert.Equal(paid.ToString(), Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().GoldLabel.text);
            // Glory is only gained by a win; a loss leaves it at 0.
            Assert.Equal(won ? (int)row["win_personal_clan_rating"] : 0, Player.Glory);
            Assert.Equal(won ? "1:0" : "0:0", war.Scores.text);
            Interface.Instance.OpenClanWarMain();
            Wait();
            WarMemberElement me = war.WarList.ContentGroups[0].ElementsList.Cast<WarMemberElement>().First(e => e.PlayerName.text == Player._Name);
            Assert.Equal(won ? "1/1" : "0/1", me.BattlesCount.text);

            // The war's end: at the game's next start the clan window offers the reward of the clan's place and result.
            server.MoveClanWarStart(Constant("CLAN_WAR_PHASE_FIGHT"));
            Restart();
            // The war's end reward comes from the clan_war row whose place_from is 2, by the
            // battle's result.
            JsonNode place = server.Static["clan_war"].AsArray().First(r => (int)r["place_from"] == 2);
            JsonNode reward = server.Static["rewards"].AsArray().First(r => (int)r["id"] == (int)place[won ? "win_reward_id" : "lose_reward_id"]);
            // Gold is read after the restart, so whatever the start itself paid is not counted.
            int gold = Player.Gold;
            Interface.Instance.OpenMyClan();
            Wait();
            Assert.True(ClanWindow.Instance.RewardPanel.activeSelf);
            Assert.Equal(reward["gold"].ToString(), ClanWindow.Instance.GoldRewardLabel.text);
            ClanWindow.Instance.PressCollect();
            Wait();
            Assert.Equal(gold + (int)reward["gold"], Player.Gold);
            Assert.False(ClanWindow.Instance.RewardPanel.activeSelf);
            // Rewarded 1 marks the war reward as collected.
            Assert.Equal(1, ClanWarController.Instance.LastWarReward.Rewarded);
        }
    }
}
