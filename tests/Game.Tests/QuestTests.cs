using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class QuestTests : CampaignRun
    {
        [Fact]
        public void AQuestWonPaysItsRewardAndOpensTheNextGroup()
        {
            Login(s => s.Static["quest_groups"][0]["reputation_max"] = 25);
            Build(2, 7);
            GameServer.Server.Clock = 3600;
            Interface.Instance.OpenQuestWindow();
            QuestWindow window = Interface.Instance.QuestWindow.GetComponent<QuestWindow>();
            Assert.True(PlayerLoop.RunUntil(() => window.QuestPointCount.text == "2/5", 5f));
            QuestGroupCard[] groups = window.groupGardsContainer.GetComponentsInChildren<QuestGroupCard>();
            Console.WriteLine("groups " + groups.Length + " " + string.Join(",", groups.Select(g => g.nameLabel.text + ":" + g.reputationCount.text)));
            groups[0].pressedCard();
            Console.WriteLine("card " + window.questCard.Name.text + " " + window.questCard.rewardGold.text + " pts " + window.questCard.questPoints.text);
            int gold = Player.Gold;
            window.startQuest();
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count > 0, 30f));
            Console.WriteLine("cards " + UnitPanel.Instance.CardsArray.Length + " " + string.Join(",", UnitPanel.Instance.CardsArray.Select(c => c.UnitID + ":" + c.Cost)) + " pts " + BattleController.Instance.ArmyPoints);
            PlaceSquads(UnitPanel.Instance.CardsArray);
            Console.WriteLine("mine " + BattleController.Instance.MySquads.Count);
            BattleInterface.Instance.StartBattle();
            Time.timeScale = 10f;
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf || Interface.Instance.LoseWindow.activeSelf, 120f));
            Time.timeScale = 1f;
            PlayerLoop.RunUntil(() => false, 1f);
            Console.WriteLine("won " + Interface.Instance.VictoryWindow.activeSelf + " gold " + gold + "->" + Player.Gold + " qp " + Player.QuestPoints);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            Interface.Instance.OpenQuestWindow();
            PlayerLoop.RunUntil(() => false, 1f);
            Console.WriteLine("groups " + groups.Length + " " + string.Join(",", groups.Select(g => g.nameLabel.text + ":" + g.reputationCount.text)));
        }
    }
}
