using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A program run for the campaign's jobs: the start past the tutorial, the world map's cities captured as the player
    // does it (the city tapped, the capture window, the battle fought).
    public abstract class CampaignRun : ProgramRun
    {
        protected void Login(Action<GameServer.Server> setup = null)
        {
            server = Host.Program.Start(data, setup);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
        }

        protected static Building City(int id) => MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().First(b => b.StaticCityID == id);

        // The battle scene loaded with its enemies.
        protected static void WaitForBattle()
        {
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count > 0, 30f));
        }

        // The open city captured: every squad the battle's points allow placed, the fight won; the victory window shows.
        protected static void Capture(int id)
        {
            City(id).OnPress();
            Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>().PressCapture();
            if (Interface.Instance.GetMessageWindow(MsgType.DIALOG_WITH_NO).gameObject.activeSelf)
                Interface.Instance.GetMessageWindow(MsgType.DIALOG_WITH_NO).GetComponent<CaptureConfirmDialog>().Confirm();
            WaitForBattle();
            Vector3 zone = PlayerZone.Instance.ZoneRect.transform.position;
            UnitPanelCard[] cards = UnitPanel.Instance.CardsArray;
            for (int placed = 0; cards.Any(c => UnitPanel.Instance.HasPointsForCurrentSquad(c.UnitID)); placed++)
            {
                UnitPanelCard card = cards[placed % cards.Length];
                if (!UnitPanel.Instance.HasPointsForCurrentSquad(card.UnitID))
                    continue;
                card.CardButton.onClick.Invoke();
                BattleInterface.Instance.CreateSquad(zone + new Vector3(-4f + 2f * (placed % 5), 0f, 2f * (placed / 5)), BattleInterface.Instance.SquadSelected, Vector3.zero, false);
                BattleController.Instance.SubstractArmyPoints(card.Cost);
            }
            BattleInterface.Instance.StartBattle();
            Time.timeScale = 10f;
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.VictoryWindow.activeSelf && BalanceController.Instance.GetCityBalance(id).Captured == 1, 120f));
            Time.timeScale = 1f;
        }
    }
}
