using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What captured cities give: their tax in the treasury, their buildings, the level their experience brings. Each
    // city is captured as the player does it: the city tapped, the capture window, the battle fought.
    public class CityTests : CampaignRun
    {
        [Fact]
        public void TreasuryShowsAndCollectsTheTaxOfTheHoursPast()
        {
            // A windmill's build (condition 14) lasts beyond the test.
            Login(s => s.Static["conditions"][13]["time"] = 86400);
            Capture(1);
            Interface.Instance.CloseVictoryWindow(false);

            // A windmill under construction (no provision yet) on the capital map.
            Interface.Instance.ToCapitalMap();
            CapitalController.Instance.capitalBuildingObjects["17.6"].ShowBuilding();
            CapitalMap.Instance.BuildButtons.GetComponent<BuildButtons>().Build();
            CapitalBuildingWindow.Instance.Build();
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(17)?.UpgradeTime > 0, 5f));
            int gold = Player.Gold, provision = Player.Provision;

            // Two hours later, the treasury button on the capital map: city 1's capture reward pays 5 gold and 2 provision an hour.
            GameServer.Server.Clock = 2 * 3600 + 30;
            Interface.Instance.ToCapitalMap();
            Interface.Instance.CapitalMapObj.GetComponentInChildren<TreasuryBtn>().OpenWindow();
            TreasuryWindow window = Interface.Instance.TreasuryWindow.GetComponent<TreasuryWindow>();
            // 2 hours × 5 gold = 10.
            Assert.True(PlayerLoop.RunUntil(() => window.totalGold.text == "10", 5f));
            Assert.Equal("2", window.lastTaxHours.text);
            Assert.Equal("5", window.GoldPerHour.text);
            Assert.Equal("4", window.totalCrystal.text);
            // A windmill still being built yields nothing.
            Assert.Equal("0", window.WindMillIncome.text);

            // Collected: gold and provision rise on the HUD, the coins fly; nothing is left to collect at once.
            window.taxCollect();
            Assert.True(PlayerLoop.RunUntil(() => Player.Gold == gold + 10 && window.totalGold.text == "0", 5f));
            Assert.Equal((gold + 10).ToString(), MainPanel.Instance.GoldLabel.text);
            // 2 hours × 2 provision = 4.
            Assert.Equal((provision + 4).ToString(), MainPanel.Instance.ProvisionLabel.text);
            Assert.NotEmpty(Interface.Instance.MainUICanvas.GetComponentsInChildren<CollectEffect>());
            // Right after collecting, no hour has passed, so a second collect pays nothing.
            window.taxCollect();
            PlayerLoop.RunUntil(() => false, 0.5f);
            Assert.Equal(gold + 10, Player.Gold);
        }

        [Fact]
        public void CapturedCitiesEachGetABuildingAtAGrowingPrice()
        {
            // A starting army for two battles: more of the units open from level 1.
            Login(s => { foreach (int unit in new[] { 2, 3, 10, 11 }) s.Static["units"][unit - 1]["unlock_condition_id"] = 1; });
            BuildWindow window = Interface.Instance.BuildCity.GetComponent<BuildWindow>();
            foreach (int city in new[] { 1, 2 })
            {
                Capture(city);
                Interface.Instance.CloseVictoryWindow(false);
                int gold = Player.Gold;

                // The captured city tapped: its window, one free slot; the first building's card, the dialog, its OK.
                City(city).OnPress();
                Assert.Equal("Built:0/1", window.BuildedLabel.text);
                SlotContainer slots = window.slotContainer;
                Assert.Equal(1, slots.slots.Count(s => s.gameObject.activeSelf));
                Assert.Same(slots.blueSprite, slots.slots[0].sprite);
                window.CardList.First(c => c.ID == 1).OnPress();
                Assert.True(window.ConfirmWindow.gameObject.activeSelf);
                // The price doubles with each city built in: 200 for the first, 400 for the
                // second.
                string price = city == 1 ? "200" : "400";
                Assert.Equal(price, window.ConfirmWindow.costGold.text);
                window.PressOk();
                Assert.True(PlayerLoop.RunUntil(() => MainController.Instance.CurrentCity.buildingsInCity.Count == 1, 5f));
                Assert.Equal("Built:1/1", window.BuildedLabel.text);
                Assert.Same(slots.greenSprite, slots.slots[0].sprite);
                Assert.Equal((gold - int.Parse(price)).ToString(), MainPanel.Instance.GoldLabel.text);

                // The city is full: another card opens no dialog.
                window.CardList.First(c => c.ID == 2).OnPress();
                Assert.False(window.ConfirmWindow.gameObject.activeSelf);
                window.Close();
            }

            // The buildings' tax: city 1's reward and its building's, city 2's reward and its building's (2 + 5 + 4 + 5 provision).
            GameServer.Server.Clock = 3600 + 30;
            Interface.Instance.ToCapitalMap();
            // 2 + 5 + 4 + 5 = 16 provision an hour.
            Assert.True(PlayerLoop.RunUntil(() => MainController.prodTax == 16, 5f));
        }

        [Fact]
        public void ACityBuildingIsRefusedWithoutItsGold()
        {
            // No level gold and a 100-gold capture reward leave the player exactly 100 gold.
            Login(s => { s.Static["exp_level"][0]["reward_gold"] = 0; s.Static["rewards"][0]["gold"] = 100; });
            Capture(1);
            Interface.Instance.CloseVictoryWindow(false);
            City(1).OnPress();
            BuildWindow window = Interface.Instance.BuildCity.GetComponent<BuildWindow>();

            // 100 gold (the capture's reward) for a 200 gold building: the card is grey, the server refuses the build.
            BuildingCard card = window.CardList.First(c => c.ID == 1);
            // A set material is the grey one the card shows when it cannot be paid for.
            Assert.NotNull(card.Background.material);
            card.OnPress();
            window.PressOk();
            // A second for the refusal to come back before checking that nothing changed.
            PlayerLoop.RunUntil(() => false, 1f);
            Assert.Empty(MainController.Instance.CurrentCity.buildingsInCity);
            Assert.Equal("100", MainPanel.Instance.GoldLabel.text);
            Assert.Equal("Built:0/1", window.BuildedLabel.text);
        }

        [Fact]
        public void LevelReachedOpensTheLevelWindowOnce()
        {
            // City 1's capture brings 20 experience: the first level's total.
            Login(s => s.Static["exp_level"][0]["total_exp"] = 20);
            int gold = Player.Gold;
            Capture(1);

            // The server raised the level and paid the new level's reward; closing the victory window opens the level window.
            Interface.Instance.CloseVictoryWindow(false);
            LevelWindow window = Interface.Instance.LevelWindow.GetComponent<LevelWindow>();
            Assert.True(Interface.Instance.LevelWindow.activeSelf);
            Assert.Equal("2", window.LevelLabel.text);
            Assert.Equal("500", window.GoldLabel.text);
            Assert.Equal("2", MainPanel.Instance.LevelLabel.text);
            // 1000 from the capture and 500 from the new level.
            Assert.Equal(gold + 1000 + 500, Player.Gold);

            // Closed, it stays closed.
            window.Close();
            // Closing the victory window a second time must not open the level window again.
            Interface.Instance.CloseVictoryWindow(false);
            PlayerLoop.RunUntil(() => false, 0.5f);
            Assert.False(Interface.Instance.LevelWindow.activeSelf);
        }
    }
}
