using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DefeatTests : ProgramRun
    {
        [Fact]
        public void GivingUpShowsTheLoseWindowAndLeavesTheCityFree()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
            int units = Player.UserUnits.Count;
            MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().First(b => b.StaticCityID == 1).OnPress();
            Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>().PressCapture();
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count > 0, 30f));
            PlaceSquads(UnitPanel.Instance.CardsArray.Take(1).ToArray());
            BattleInterface.Instance.StartBattle();
            Time.timeScale = 5f;
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.LoseWindow.activeSelf, 120f));
            Time.timeScale = 1f;
            Console.WriteLine("units " + units + " -> " + Player.UserUnits.Count);
            Assert.Equal(0, BalanceController.Instance.GetCityBalance(1).Captured);
        }
    }
}
