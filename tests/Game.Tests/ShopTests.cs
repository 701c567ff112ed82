using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The premium shop, the stock offer, the chain and bonus chests and the daily chest, through the program as the start joins it.
    public class ShopTests : ProgramRun
    {
        /// <summary>
        /// The first tutorial is skipped and awaited until the server records step 320, so its
        /// windows stay out of the shop's way.
        /// </summary>
        void Login(System.Action<GameServer.Server> setup = null)
        {
            server = Host.Program.Start(data, setup);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.MyTutorials.ContainsKey(320) && Idle(), 10f));
        }

        bool Idle() => !Interface.Instance.loadingCircle.Spinner.activeSelf;

        /// <summary>
        /// The first row of a static table whose key equals the id; First throws when none matches.
        /// </summary>
        JsonNode Pack(string table, string key, string id) => server.Static[table].AsArray().First(p => (string)p[key] == id);

        [Fact]
        public void ShopCardsEndUnpaidAndAnApprovedPackOrStockOfferIsGiven()
        {
            // The residential area from the start: an hourly gold income, which the packs add hours of.
            Login(s => { s.StaticVersion = 2; s.Static["capital_building"][2]["is_default"] = 1; });
            // Recomputed from the residential area now built, so the gold checks below use a
            // nonzero hourly rate.
            MainController.Instance.UpdateTaxPerHour();
            Assert.True(MainController.goldTaxPerHour > 0);
            int crystals = Player.DonateCurrency, gold = Player.Gold;

            // The shop opens on the sales tab; its cards show their packs.
            Interface.Instance.OpenPremiumShop();
            PremiumShop shop = Interface.Instance.PremiumShopWindow.GetComponent<PremiumShop>();
            Assert.True(shop.SaleStuff.activeSelf && !shop.GoldStuff.activeSelf);
            ProductCard card = shop.SaleStuff.GetComponentsInChildren<ProductCard>()[0];
            string product = card.GetComponent<PriceUpdater>().BundleID;
            JsonNode pack = Pack("inapp_package", "package_id", product);
            Assert.Equal(Interface.IntToDecimalString((int)pack["donate_currency"]), card.crystals.text);

            // The store leaves it unpaid: nothing given, the game back to normal.
            card.GetComponent<Button>().onClick.Invoke();
            Assert.True(PlayerLoop.RunUntil(Idle, 10f));
            Assert.Equal(crystals, Player.DonateCurrency);

            // A purchase the store pays: the server gives the pack.
            Store.PayNext(product);
            card.GetComponent<Button>().onClick.Invoke();
            // Waits on the crystals, since the pack is given only after the server answers.
            Assert.True(PlayerLoop.RunUntil(() => Player.DonateCurrency != crystals && Idle(), 10f));
            Assert.Equal(crystals + (int)pack["donate_currency"], Player.DonateCurrency);
            // Pack gold plus hours of income: at 50 gold an hour, 2 hours add 100.
            Assert.Equal(gold + (int)pack["gold"] + MainController.goldTaxPerHour * (int)pack["gold_tax_hour"], Player.Gold);
            Assert.Equal(Player.DonateCurrency.ToString(), MainPanel.Instance.CrystalLabel.text);

            // The stock offer: its bundle and units; unpaid, then paid: the units join the army, the offer is gone.
            Interface.Instance.StockWindowState(true);
            StockController stock = Interface.Instance.StockWindow.GetComponent<StockController>();
            JsonNode offer = Pack("inapp_stock", "name", stock.priceUpdater.BundleID);
            Assert.Equal(offer["unit_count"].ToString(), stock.stockInfo.units.text);
            int squads = Player.UserUnits.Count;
            gold = Player.Gold;
            stock.priceUpdater.Buy();
            Assert.True(PlayerLoop.RunUntil(Idle, 10f));
            // An unpaid offer keeps its window open.
            Assert.True(Interface.Instance.StockWindow.activeSelf);
            Store.PayNext(stock.priceUpdater.BundleID);
            stock.priceUpdater.Buy();
            Assert.True(PlayerLoop.RunUntil(() => !Interface.Instance.StockWindow.activeSelf, 10f));
            Assert.Equal(squads + (int)offer["unit_count"], Player.UserUnits.Count);
            Assert.Equal(gold + (int)offer["gold"] + MainController.goldTaxPerHour * (int)offer["gold_tax_hour"], Player.Gold);
            // An id of 0 means no offer left.
            Assert.Equal(0, StockController.userStock.id);
            Assert.False(Interface.Instance.StockButton.activeSelf);

            // Short of a resource: the need-resources window's buy opens the shop at that resource's tab.
            Interface.Instance.HasEnoughRes(Player.Gold + 1, ResourceType.Gold);
            Interface.Instance.GetResourceMessage().Buy();
            Assert.True(shop.GoldStuff.activeSelf && !shop.SaleStuff.activeSelf && Interface.Instance.PremiumShopWindow.activeSelf);
        }
        [Fact]
        public void TheDailyChestGivesTheBonusDueAndRefusesTheNextBeforeItsTime()
        {
            // The first bonus is due at once (no cooldown), the next one a day later.
            Login(s => { s.StaticVersion = 2; s.Static["daily_bonus"][0]["cooldown"] = 0; });
            // Shown from the next start on, the tutorial done.
            Restart();
            DailyChest chest = Interface.Instance.WorldMap.GetComponentInChildren<DailyChest>(true);
            Assert.True(PlayerLoop.RunUntil(() => chest.gameObject.activeInHierarchy, 10f));
            // The reward row is the one the first daily bonus points to.
            JsonNode reward = server.Static["rewards"].AsArray().First(r => (int)r["id"] == (int)server.Static["daily_bonus"][0]["reward_id"]);
            int gold = Player.Gold;

            chest.Click();
            DailyChestPanel panel = Interface.Instance.GetComponentInChildren<DailyChestPanel>(true);
            Assert.True(PlayerLoop.RunUntil(() => panel.gameObject.activeSelf, 10f));
            Assert.Equal(gold + (int)reward["gold"], Player.Gold);
            Assert.Equal(Player.Gold.ToString(), MainPanel.Instance.GoldLabel.text);
            Assert.Equal(reward["gold"].ToString(), panel.GetComponentInChildren<DailyChestReward>().GetComponentInChildren<Text>().text);

            // The same day again: refused, nothing given.
            chest.Click();
            Assert.True(PlayerLoop.RunUntil(Idle, 10f));
            Assert.Equal(gold + (int)reward["gold"], Player.Gold);
        }
        /// <summary>
        /// Text of the named child; a missing child throws.
        /// </summary>
        static string Label(Component card, string field) => card.transform.Find(field).GetComponent<Text>().text;

        [Fact]
        public void TheChainOffersItsChestsInTurnForCrystalsUntilItsEnd()
        {
            // The last chest costs more crystals than the first two leave.
            Login(s => { s.StaticVersion = 2; s.Static["inapp_chain"][2]["price_donate_currency"] = 300; });
            Assert.True(MainPanel.Instance.dailyOfferBtn.activeSelf);
            Interface.Instance.ChainWindowState(true);
            ChainChestsWindow window = Interface.Instance.GetComponentInChildren<ChainChestsWindow>();
            ChainChestCard[] cards = window.GetComponentsInChildren<ChainChestCard>();
            Assert.Equal(new[] { "Available", "Not available", "Not available" }, cards.Select(c => Label(c, "state")));

            // The first two for crystals: each paid and given, the next one offered.
            for (int chest = 0; chest < 2; chest++)
            {
                JsonNode offer = server.Static["inapp_chain"][chest];
                int crystals = Player.DonateCurrency, gold = Player.Gold;
                window.BuyChain(true);
                // Waits on the gold, which changes only when the chest is given.
                Assert.True(PlayerLoop.RunUntil(() => Player.Gold != gold && Idle(), 10f));
                // The price taken off, the chest's crystals added.
                Assert.Equal(crystals - (int)offer["price_donate_currency"] + (int)offer["donate_currency"], Player.DonateCurrency);
                Assert.Equal(gold + (int)offer["gold"], Player.Gold);
                Assert.Equal("Bought", Label(cards[chest], "state"));
                Assert.Equal("Available", Label(cards[chest + 1], "state"));
            }

            // Short of crystals: the need-resources window, nothing sent; real money ends unpaid.
            int before = Player.DonateCurrency;
            window.BuyChain(true);
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);
            // Real money with no payment armed: unpaid.
            window.BuyChain(false);
            Assert.True(PlayerLoop.RunUntil(Idle, 10f));
            Assert.Equal(before, Player.DonateCurrency);

            // Crystals bought in the shop, the last chest taken: the chain is over, its button hidden.
            Interface.Instance.GetResourceMessage().Buy();
            ProductCard pack = ((PremiumShop)Interface.Instance.PremiumShopWindow.GetComponent<PremiumShop>()).CrystalStuff.GetComponentInChildren<ProductCard>();
            Store.PayNext(pack.GetComponent<PriceUpdater>().BundleID);
            pack.GetComponent<Button>().onClick.Invoke();
            Assert.True(PlayerLoop.RunUntil(() => Player.DonateCurrency > before && Idle(), 10f));
            Interface.Instance.ChainWindowState(true);
            window.BuyChain(true);
            // Once the last chest is taken the button hides and the window closes.
            Assert.True(PlayerLoop.RunUntil(() => !MainPanel.Instance.dailyOfferBtn.activeSelf, 10f));
            Assert.False(window.gameObject.activeSelf);
        }
        [Fact]
        public void TheBonusChestsShowTheirContentTheAdGivesNothingAndAnApprovedChestIsGiven()
        {
            Login();
            // The window holds both cards.
            Assert.Empty(Interface.Instance.GetComponentsInChildren<ChestsBonusCard>());
            Interface.Instance.ChestBonusWindowState(true);
            ChestsBonusCard[] cards = Interface.Instance.GetComponentsInChildren<ChestsBonusCard>();
            Assert.Equal(2, cards.Length);
            JsonNode paid = server.Static["inapp_chest"][1];
            Assert.Equal(server.Static["inapp_chest"][0]["donate_currency"].ToString(), Label(cards[0], "donate"));
            Assert.Equal(paid["unit_count"].ToString(), Label(cards[1], "units"));
            Assert.Equal("Available", Label(cards[1], "timer"));
            int crystals = Player.DonateCurrency, squads = Player.UserUnits.Count;

            // The free chest waits on an ad that never completes; the paid one ends unpaid.
            OnlineBuffer.Instance.chestsBonusController.ChestAD();
            cards[1].GetComponentInChildren<PriceUpdater>().Buy();
            Assert.True(PlayerLoop.RunUntil(Idle, 10f));
            Assert.Equal(crystals, Player.DonateCurrency);

            // Paid by the store: given, and bought until its cooldown is over.
            Store.PayNext((string)paid["package_id"]);
            cards[1].GetComponentInChildren<PriceUpdater>().Buy();
            Assert.True(PlayerLoop.RunUntil(() => Player.DonateCurrency != crystals && Idle(), 10f));
            Assert.Equal(crystals + (int)paid["donate_currency"], Player.DonateCurrency);
            Assert.Equal(squads + (int)paid["unit_count"], Player.UserUnits.Count);
            // GetChest(false) is the paid chest.
            Assert.True(OnlineBuffer.Instance.chestsBonusController.GetChest(false).isPurchesed);
            // The card now shows its cooldown.
            Assert.NotEqual("Available", Label(cards[1], "timer"));
        }
    }
}
