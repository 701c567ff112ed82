using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A battle's own actions through the program as the start joins it: the spell selected in the magic is on the
    // battle's spell buttons and cast on a tap of the field; giving up shows the lose window, the city stays free and
    // the squads sent lie in the hospital.
    public class GiveUpTests : CampaignRun
    {
        [Fact]
        public void TheSelectedSpellIsCastThenGivingUpLeavesTheCityFree()
        {
            // City 1's capture brings 10 magic dust; a swordsman's hire lasts a second.
            Login(s => { Row(s, "rewards", 1)["magic_point"] = 10; Row(s, "conditions", 19)["time"] = 1; });
            Build(2, 5);
            Capture(1);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();

            // The fireball learned and selected.
            ServerController.Instance.MagicUpgrade(1);
            Assert.True(PlayerLoop.RunUntil(() => Player.Instance.PlayerMagic.Values.Any(m => m.MagicID == 1), 10f));
            // Single throws unless the fireball is the only magic learned.
            ServerController.Instance.MagicSelect(Player.Instance.PlayerMagic.Values.Single().ID);
            Assert.True(PlayerLoop.RunUntil(() => Player.Instance.PlayerMagic.Values.Single().isSelected, 10f));

            // City 2's battle with two hired swordsmen: the fireball on the first spell button.
            Hire(1, 2);
            City(2).OnPress();
            Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>().PressCapture();
            BattleLoaded();
            SpellButton fireball = SpellController.Instance.SpellButtons[0];
            Assert.Equal(1, fireball.ID);
            PlaceArmy();
            // Counted before the battle, so the check after giving up counts only the two
            // swordsmen sent.
            int wounded = OnlineBuffer.Instance.hospitalController.WoundedUnits.Count;
            BattleInterface.Instance.StartBattle();

            // Once the fallen bring its points: the button, then a tap on the field casts it.
            Time.timeScale = 5f;
            Assert.True(PlayerLoop.RunUntil(() => BattleController.Instance.SpellPoints >= fireball.Cost, 60f));
            Time.timeScale = 1f;
            // Read right before the cast, so the drop checked below is the spell's cost alone.
            int points = BattleController.Instance.SpellPoints;
            fireball.ButtonPressed();
            Assert.True(BattleInterface.Instance.SpellChoosen);
            Input.Tap(new Vector3(960f, 540f));
            BattleInterface.Instance.SpellCasted(BattleInterface.Instance.CurrentSpellID);
            Assert.Single(BattleController.Instance.ArmyRoot.GetComponentsInChildren<Spells.Artillery>());
            // The fireball has one use in this battle; after it none is left.
            Assert.Equal(0, fireball.AviableCount);
            Assert.Equal(points - fireball.Cost, BattleController.Instance.SpellPoints);

            // Given up: the lose window, city 2 still free, the squads sent in the hospital.
            BattleInterface.Instance.CloseBattle();
            Assert.True(PlayerLoop.RunUntil(() => Interface.Instance.LoseWindow.activeSelf, 10f));
            Assert.Equal(0, BalanceController.Instance.GetCityBalance(2).Captured);
            Assert.Equal(BuildingStatus.Avaliable, City(2).CurrentStatus);
            // Two more wounded: the two hired swordsmen sent into the battle.
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.hospitalController.WoundedUnits.Count == wounded + 2, 10f));
            // No hired unit is left in the army after the defeat.
            Assert.DoesNotContain(Player.UserUnits.Values, u => u.unitIsHired);
        }
    }
}
