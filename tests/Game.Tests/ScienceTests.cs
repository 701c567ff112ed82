using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The sciences through the program as the start joins it: the alchemist's common science, the war office's unit
    // science; the buildings built by the game's path.
    public class ScienceTests : ProgramRun
    {
        [Fact]
        public void CommonScienceLearnedInTheAlchemistTakesEffect()
        {
            // The level reward is raised so the provision covers both upgrades.
            server = Host.Program.Start(data, s => s.Static["exp_level"][0]["reward_gems"] = 1000);
            ToCapital();
            Build(11, 2);
            // Read before learning, to show the scholarship's one extra point.
            int questPoints = BalanceController.Instance.GetMaxQuestPoints();

            // The scholarship's first upgrade (one more quest point) and the logistics' first (hires 10% faster), each
            // tapped and learned for its provision: learned, paid, shown.
            Interface.Instance.OpenAlchemistWindow();
            AlchemistWindow window = AlchemistWindow.Instance;
            foreach (int id in new[] { 1, 5 })
            {
                window.UpgradeButtons[id].ButtonPress();
                // "Learn" shows only for an upgrade that can be bought now.
                Assert.Equal("Learn", window.UpgradeButtonText.text);
                window.LearnCommonUpgrade();
                // Learned only once the server's answer is applied.
                Assert.True(PlayerLoop.RunUntil(() => BalanceController.Instance.isCommonUpgradeIsLearned(id), 10f));
                Assert.Equal(CommonScienceUpgradeButton.ButtonState.Upgraded, window.UpgradeButtons[id].CurrentButtonState);
                Assert.True(window.Upgraded.activeSelf);
            }
            // What is left of the provision after both prices.
            Assert.Equal(200, Player.Provision);
            Assert.Equal(questPoints + 1, BalanceController.Instance.GetMaxQuestPoints());

            // The scholarship's second upgrade needs the alchemist's level 2: closed, nothing is sent.
            window.UpgradeButtons[2].ButtonPress();
            Assert.Equal("Closed", window.UpgradeButtonText.text);
            Assert.Equal("Alchemist\nlvl 2", window.UpgradeButtons[2].Description.text);
            window.LearnCommonUpgrade();
            // No science request is in flight, so nothing was sent.
            Assert.True(ServerController.Instance.IsCommandReady("science_common_upgrade"));

            // A swordsman's hire takes 27 seconds instead of 30, on the hire card and on the server's timer.
            Interface.Instance.CloseAlchemistWindow();
            Interface.Instance.OpenSwordersWindow();
            BarrackWindow.Instance.barrackCards.First(c => c.ID == 1).PressCard();
            // 30 seconds less 10%: 27.
            Assert.Equal("27s", BarrackWindow.Instance.RightCard.time.text);
            BarrackWindow.Instance.RightCard.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => Player.UserUnits.Values.Any(u => !u.unitIsHired), 10f));
            // One second of slack either way for the time between the hire and the check.
            Assert.InRange(Player.UserUnits.Values.Single(u => !u.unitIsHired).unitTimestamp - TimeController.ServerTime, 26, 28);
        }

        [Fact]
        public void UnitScienceLearnedInTheWarOfficeUntilItsLevelIsTooLow()
        {
            server = Host.Program.Start(data);
            ToCapital();
            Build(10);

            // Two branches' first upgrades for 10 crystals each: each card shows its progress and its next price.
            Interface.Instance.OpenWarOffice();
            WarScienceCard[] cards = Interface.Instance.WarOffice.GetComponentsInChildren<WarScienceCard>();
            Assert.Equal(new[] { "10", "10", "10", "10" }, cards.Select(c => c.PriceLabel.text));
            cards[0].PressUpgrade();
            Assert.True(PlayerLoop.RunUntil(() => cards[0].CurrentBonusLabel.text == "1", 10f));
            cards[2].PressUpgrade();
            Assert.True(PlayerLoop.RunUntil(() => cards[2].CurrentBonusLabel.text == "1", 10f));
            // 50 crystals less two upgrades at 10.
            Assert.Equal(30, Player.DonateCurrency);
            // Only the upgraded branches rise, to 20.
            Assert.Equal(new[] { "20", "10", "20", "10" }, cards.Select(c => c.PriceLabel.text));
            Assert.Equal(2, Player.PlayerWarScienceUpgrades.Count);

            // The first branch's next upgrade needs the war office's level 2: message 4 lists that building alone.
            cards[0].PressUpgrade();
            // Message window 4 is the need-building window.
            NeedBuildingWindow need = (NeedBuildingWindow)Interface.Instance.GetMessageWindow(4);
            Assert.True(need.gameObject.activeSelf);
            BuildingRequestCard shown = need.CardList.Single(c => c.gameObject.activeSelf);
            Assert.Equal(("War office", "2 Level"), (shown.BuildingName.text, shown.LevelLabel.text));
            Assert.True(ServerController.Instance.IsCommandReady("science_unit_upgrade"));
            // Not charged.
            Assert.Equal(30, Player.DonateCurrency);
        }
    }
}
