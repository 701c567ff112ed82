using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The army through the program as the start joins it: the barracks' hires and queues, the embassy's premium units,
    // the academy's unit levels, the hospital's wounded; the capital's buildings they need built by the game's path.
    public class ArmyTests : ProgramRun
    {
        static JsonNode Row(GameServer.Server s, string table, int id) => s.Static[table].AsArray().First(c => (int)c["id"] == id);

        static int Units(int unitId) => Player.UserUnits.Values.Count(u => u.unitID == unitId && u.unitIsHired);

        [Fact]
        public void HiresQueuedCancelledSpedUpAndEndedByTheirTimer()
        {
            // The town hall gives 30 command points; a shooter's hire (condition 36) lasts two seconds.
            server = Host.Program.Start(data, s =>
            {
                Row(s, "capital_building", 1)["levels"][0]["stats"][0]["value"] = 30f;
                Row(s, "conditions", 36)["time"] = 2;
            });
            ToCapital();
            Build(2, 7);
            Assert.Equal(450, Player.Gold);

            // The quarters: unit 1's card chosen, hired twice; the queue shows both, its timer the whole queue's time.
            Interface.Instance.OpenSwordersWindow();
            BarrackWindow window = BarrackWindow.Instance;
            Assert.Equal("11/30", window.cmdPointsText.text);
            window.barrackCards.First(c => c.ID == 1).PressCard();
            window.RightCard.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => Player.Gold == 350, 10f));
            window.RightCard.PressHire();
            Transform queue = ArmyTimerController.Instance.CardWaitContainer[1];
            Assert.True(PlayerLoop.RunUntil(() => queue.GetComponentsInChildren<BarrackCardTimer>().Length == 2, 10f));
            Assert.Equal(250, Player.Gold);
            Assert.Equal(760, Player.Provision);
            Assert.Equal("21/30", window.cmdPointsText.text);
            Assert.True(window.TimeLeftHolder.activeSelf);
            Assert.Matches("00:0(0:5[89]|1:0[01])", window.TimerLabel.text);

            // The second hire cancelled: its price back; the first finished at once for a crystal.
            queue.GetComponentsInChildren<BarrackCardTimer>().OrderBy(c => c.time).Last().removeItem();
            Assert.True(PlayerLoop.RunUntil(() => queue.GetComponentsInChildren<BarrackCardTimer>().Length == 1 && Player.Gold == 350, 10f));
            Assert.Equal("16/30", window.cmdPointsText.text);
            window.PressSpeedUp();
            Assert.True(PlayerLoop.RunUntil(() => Units(1) == 2, 10f));
            Assert.Equal(49, Player.DonateCurrency);
            Assert.Empty(queue.GetComponentsInChildren<BarrackCardTimer>());
            Assert.False(window.TimeLeftHolder.activeSelf);

            // The shooting range: a shooter hired joins the army when its timer ends.
            Interface.Instance.OpenArcheryWindow();
            window.barrackCards.First(c => c.ID == 9).PressCard();
            window.RightCard.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => Player.Gold == 150, 10f));
            Assert.Single(ArmyTimerController.Instance.CardWaitContainer[2].GetComponentsInChildren<BarrackCardTimer>());
            Assert.True(PlayerLoop.RunUntil(() => Units(9) == 2, 10f));
            Assert.Equal("22/30", window.cmdPointsText.text);
            Assert.Equal("22/30", MainPanel.Instance.CommandPointsLabel.text);

            // Another shooter costs 200 gold of the 150: the need-resources window names the 50 missing, nothing is sent.
            window.RightCard.PressHire();
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);
            Assert.Equal("50", Interface.Instance.GetResourceMessage().PointsLabel.text);
            Interface.Instance.CloseResourceWindow();

            // Back in the quarters: a swordsman fits (27/30), the next one not: the army points message, nothing is sent.
            Interface.Instance.OpenSwordersWindow();
            window.barrackCards.First(c => c.ID == 1).PressCard();
            window.RightCard.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => Player.Gold == 50, 10f));
            window.RightCard.PressHire();
            Assert.True(Interface.Instance.ArmyPointsMessage.activeSelf);
            ArmyLimitWindow limit = Interface.Instance.ArmyPointsMessage.GetComponent<ArmyLimitWindow>();
            Assert.Equal(("3", "5"), (limit.AvaliableLabel.text, limit.RequiredLabel.text));
            PlayerLoop.RunUntil(() => false, 0.5f);
            Assert.Equal(50, Player.Gold);
        }

        [Fact]
        public void PremiumUnitHiredInTheEmbassyForItsPrice()
        {
            server = Host.Program.Start(data);
            ToCapital();
            Build(5);

            // The embassy's first card chosen and hired: the premium unit joins the army for 500 gold and 30 crystals.
            Interface.Instance.OpenEmbassyWindow();
            PlayerLoop.RunFrame();
            EmbassyWindow window = EmbassyWindow.Instance;
            EmbassyCard[] cards = window.HireListRoot.GetComponentsInChildren<EmbassyCard>();
            cards[0].PressCard();
            Assert.Equal("500", window.RightPanelCard.PriceLabel.text);

            // The server out of reach: the hire's tries all fail, the spinner stops and the hire may be sent again.
            string url = ServerController.ServerURL;
            ServerController.ServerURL = "http://127.0.0.1:1";
            window.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => !Interface.Instance.loadingCircle.Spinner.activeSelf, 10f));
            Assert.True(ServerController.Instance.IsCommandReady("unit_donate_create"));
            ServerController.ServerURL = url;
            window.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => Player.PremiumUnits.Count == 1, 10f));
            Assert.Equal(1, Player.PremiumUnits.Values.Single().unitID);
            Assert.Equal((700, 20), (Player.Gold, Player.DonateCurrency));

            // The second costs 900 gold of the 700: nothing is sent. The first again: the server refuses its 30 crystals.
            cards[1].PressCard();
            Assert.Equal("900", window.RightPanelCard.PriceLabel.text);
            // The second card shows the next unit's icon, and the big icon is the chosen card's unit.
            Assert.Same(Storage.Instance.UnitIconsSmall[5], cards[1].HeroIcon.sprite);
            Assert.Same(Storage.Instance.UnitIconsBig[5], window.BigIcon.sprite);
            window.PressHire();
            Assert.True(ServerController.Instance.IsCommandReady("unit_donate_create"));
            cards[0].PressCard();
            window.PressHire();
            Assert.False(ServerController.Instance.IsCommandReady("unit_donate_create"));
            Assert.True(PlayerLoop.RunUntil(() => ServerController.Instance.IsCommandReady("unit_donate_create"), 10f));
            Assert.Single(Player.PremiumUnits);
            Assert.Equal((700, 20), (Player.Gold, Player.DonateCurrency));
        }

        [Fact]
        public void UnitsUpgradedInTheAcademy()
        {
            // More gold to start with; the served static data, newer than the game's, has unit 4's level 2 need the academy's level 2.
            server = Host.Program.Start(data, s =>
            {
                s.StaticVersion++;
                s.Static["exp_level"][0]["reward_gold"] = 3000;
                Row(s, "units", 4)["levels"][1]["upgrade_condition_id"] = 29;
            });
            ToCapital();
            Build(2, 7, 9);
            Assert.Equal(1650, Player.Gold);

            // The quarters' swordsman and the shooting range's archer upgraded: their levels rise, 500 gold each.
            Interface.Instance.OpenAcademiaWindow();
            AcademiaWindow window = AcademiaWindow.Instance;
            AcademiaCard Card(int id) => window.UpgradeCardList.First(c => c.ID == id && c.gameObject.activeSelf);
            Assert.Equal("1", Card(1).LevelLabel.text);
            Card(1).Upgrade();
            Assert.True(PlayerLoop.RunUntil(() => BalanceController.Instance.GetUnitInfo(1).level == 2, 10f));
            window.PressNavigation(2);
            Card(9).Upgrade();
            Assert.True(PlayerLoop.RunUntil(() => BalanceController.Instance.GetUnitInfo(9).level == 2, 10f));
            Assert.Equal(650, Player.Gold);

            // The window again: the swordsman's card shows level 2.
            Interface.Instance.CloseAcademiaWindow();
            Interface.Instance.OpenAcademiaWindow();
            Assert.Equal("2", Card(1).LevelLabel.text);

            // Unit 3's upgrade costs 1000 gold: the need-resources window names the 350 missing. Unit 4's needs the
            // academy's level 2: its card says so, its upgrade is not sent.
            Card(3).Upgrade();
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);
            Assert.Equal("350", Interface.Instance.GetResourceMessage().PointsLabel.text);
            Interface.Instance.CloseResourceWindow();
            Assert.Equal("Academy\nlvl 2", Card(4).UnlockText.text);
            Assert.True(Card(4).ClosedButton.activeSelf);
            Card(4).Upgrade();
            Assert.True(ServerController.Instance.IsCommandReady("unit_upgrade"));
            Assert.Equal(1, BalanceController.Instance.GetUnitInfo(4).level);
        }
    
        [Fact]
        public void UnitsOfABattleHealedFromTheHospital()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
            int[] army = Player.UserUnits.Keys.OrderBy(id => id).ToArray();

            // City 1 captured with the army: the squads sent into the battle lie in the hospital, also after a new start.
            EnterCapture(1);
            WinBattle();
            HospitalController hospital = OnlineBuffer.Instance.hospitalController;
            Assert.Equal(army, hospital.WoundedUnits.Keys.OrderBy(id => id));
            Assert.Empty(Player.UserUnits);
            Restart();
            hospital = OnlineBuffer.Instance.hospitalController;
            Assert.Equal(army, hospital.WoundedUnits.Keys.OrderBy(id => id));

            // Healed: back in the army for half their hire price (a swordsman 100 gold and 20 provision, an archer 200 and 20).
            int gold = Player.Gold, provision = Player.Provision;
            ServerController.Instance.HospitalHeal(string.Join(",", hospital.WoundedUnits.Keys));
            Assert.True(PlayerLoop.RunUntil(() => hospital.WoundedUnits.Count == 0, 10f));
            Assert.Equal(army, Player.UserUnits.Where(u => u.Value.unitIsHired).Select(u => u.Key).OrderBy(id => id));
            Assert.Equal((gold - 150, provision - 20), (Player.Gold, Player.Provision));
        }
    }
}
