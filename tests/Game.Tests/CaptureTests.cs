using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Cities captured one after another through the program as the start joins it, with the army hired for them in the
    // barracks: a city opens once its condition city is taken; the battle takes what its points allow; the capture
    // window refuses an army smaller than the city's points.
    public class CaptureTests : CampaignRun
    {
        [Fact]
        public void CitiesAreTakenOneAfterAnotherWithTheArmyHiredForThem()
        {
            // The town hall gives 40 command points; a swordsman's hire (condition 19) lasts a second; city 1 needs an army
            // of 15 points.
            Login(s =>
            {
                // A higher static version makes the game fetch the changed data.
                s.StaticVersion++;
                // The stat value is a float, hence 40f.
                Row(s, "capital_building", 1)["levels"][0]["stats"][0]["value"] = 40f;
                Row(s, "conditions", 19)["time"] = 1;
                s.Static["islands"][0]["cities"][0]["def_finish_com_points"] = 15;
            });
            Build(2);
            CityCaptureWindow window = Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>();

            // City 2 is not open yet (city 1 is its condition): its capture button is grey and starts nothing.
            City(2).OnPress();
            Assert.Equal(Interface.Instance.GreyMaterial, window.CaptureButton.GetComponent<Image>().material);
            window.PressCapture();
            // Half a second for a battle to start, had the press started one.
            PlayerLoop.RunUntil(() => false, 0.5f);
            Assert.Null(BattleController.Instance);
            window.Close();

            // City 1 with the first squads (11 points): too small, message 5.
            City(1).OnPress();
            window.PressCapture();
            Assert.True(Interface.Instance.GetMessageWindow(MsgType.DIFFICULT_CITY).gameObject.activeSelf);
            Interface.Instance.CloseMessageWindow(MsgType.DIFFICULT_CITY);

            // Four swordsmen hired (31 points): city 1's battle takes 30 of them, a swordsman stays out.
            Hire(1, 4);
            City(1).OnPress();
            window.PressCapture();
            BattleLoaded();
            PlaceArmy();
            // 11 + 4 × 5 = 31 points. The battle takes 30, five squads, and the one swordsman left
            // is over the points.
            Assert.Equal(5, BattleController.Instance.MySquads.Count);
            Assert.False(UnitPanel.Instance.HasPointsForCurrentSquad(1));
            int gold = Player.Gold;
            WinBattle();
            Assert.True(PlayerLoop.RunUntil(() => BalanceController.Instance.GetCityBalance(1).Captured == 1, 10f));
            // City 1's capture pays 1000 gold.
            Assert.Equal(gold + 1000, Player.Gold);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            // Put back to 1 so the waits that follow run at normal speed, whatever the battle left
            // it at.
            Time.timeScale = 1f;
            Assert.Equal(BuildingStatus.Captured, City(1).CurrentStatus);
            Assert.Equal(BuildingStatus.Avaliable, City(2).CurrentStatus);

            // Two more hired: city 2 taken, its reward (200 gold) paid and shown.
            Hire(1, 2);
            gold = Player.Gold;
            Capture(2);
            Assert.Equal(gold + 200, Player.Gold);
            Assert.Equal("200", Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().GoldLabel.text);
            Assert.Equal(BuildingStatus.Captured, City(2).CurrentStatus);
        }
    }
}
