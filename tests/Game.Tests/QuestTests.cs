using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Quests through the program as the start joins it: the quest window's groups and quests, quest points spent and
    // coming back with time, the quest's battle from its group's bundle, its reward, its reputation opening the next group.
    public class QuestTests : CampaignRun
    {
        [Fact]
        public void AQuestWonPaysItsRewardAndItsReputationOpensTheNextGroup()
        {
            // Group 1 is done at 25 reputation (its first quest).
            Login(s => { s.StaticVersion++; s.Static["quest_groups"][0]["reputation_max"] = 25; });
            Build(2, 7);
            QuestWindow window = Interface.Instance.QuestWindow.GetComponent<QuestWindow>();

            // No quest point yet (five at most at level 1): group 1's first quest needs one, the missing point is named.
            Interface.Instance.OpenQuestWindow();
            Wait();
            Assert.Equal("0/5", window.QuestPointCount.text);
            QuestGroupCard[] groups = window.groupGardsContainer.GetComponentsInChildren<QuestGroupCard>();
            // A group not yet open shows an empty reputation label.
            Assert.Equal(new[] { "0 / 25", "" }, groups.Select(g => g.reputationCount.text));
            groups[0].pressedCard();
            Assert.Equal(("QUEST 1", "150", "1"), (window.questCard.Name.text, window.questCard.rewardGold.text, window.questCard.questPoints.text));
            window.startQuest();
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);
            Assert.Equal("1", Interface.Instance.GetResourceMessage().PointsLabel.text);
            Interface.Instance.CloseResourceWindow();

            // An hour later a point has come back each half hour.
            GameServer.Server.Clock = 3600;
            window.Close();
            Interface.Instance.OpenQuestWindow();
            Assert.True(PlayerLoop.RunUntil(() => window.QuestPointCount.text == "2/5", 5f));

            // The quest's battle (its map and enemies from group 1's bundle) won: a point spent, its reward paid and shown.
            int gold = Player.Gold;
            window.startQuest();
            BattleLoaded();
            Assert.Equal(new[] { 2, 10, 18 }, BattleController.Instance.EnemySquads.Select(q => q.UnitID).OrderBy(id => id));
            WinBattle();
            // WinBattle leaves the time scale at 5.
            Time.timeScale = 1f;
            Assert.True(PlayerLoop.RunUntil(() => Player.Gold == gold + 150, 10f));
            // The 2 points less the one the quest spent leaves 1.
            Assert.Equal(1, Player.QuestPoints);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();

            // Its 25 reputation open group 2, whose quests show; group 2's bundle is fetched.
            Interface.Instance.OpenQuestWindow();
            // The cards collected before are reused, so the same components must still be in the
            // window.
            Assert.True(PlayerLoop.RunUntil(() => groups[1].reputationCount.text == "0 / 100", 5f));
            Assert.Equal("25", groups[0].reputationCount.text);
            groups[1].pressedCard();
            Assert.Equal(("450", "3"), (window.questCard.rewardGold.text, window.questCard.questPoints.text));
            // The bundle is fetched only after group 2 is open.
            Assert.True(PlayerLoop.RunUntil(() => BundleController.Instance.CheckBundle(BundleController.Bundle_path + "quest_2"), 10f));
        }
    }
}
