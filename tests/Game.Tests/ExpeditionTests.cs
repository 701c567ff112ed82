using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Expeditions through the program as the start joins it: the ship on the map, the new expedition window's slots, the
    // expedition under way, its return and finish.
    public class ExpeditionTests : ProgramRun
    {
        static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        bool Idle() => !Interface.Instance.loadingCircle.Spinner.activeSelf;

        NewExpeditionWindow OpenFromTheShip()
        {
            Interface.Instance.PressWorldMap();
            ExpeditionShip ship = Interface.Instance.WorldMap.GetComponentInChildren<ExpeditionShip>();
            typeof(ExpeditionShip).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ship, null);
            return ExpeditionController.NewExpedition;
        }

        // A unit (the first the add panel offers) put into a slot with the slider.
        static int AddUnits(NewExpeditionWindow window, int slot, int count)
        {
            Field<ExpeditionUnitSlot[]>(window, "unitSlots")[slot].PressAdd();
            ExpeditionAddPanel panel = Field<ExpeditionAddPanel>(window, "addUnitsPanel");
            ExpeditionUnitAddSlot card = panel.GetComponentsInChildren<ExpeditionUnitAddSlot>().First();
            card.PressOnCard();
            ExpeditionSliderPanel slider = Field<ExpeditionSliderPanel>(panel, "expeditionSlider");
            slider.OnSliderChange(count);
            slider.SetUnits();
            return Field<int>(card, "unitID");
        }

        [Fact]
        public void UnitsAndABoughtCommanderGoOnAnExpeditionAndComeBackWithItsRevenue()
        {
            // The first rank's commander raises the expedition value of its units by half.
            server = Host.Program.Start(data, s =>
            {
                s.StaticVersion++;
                s.Static["expedition_commander"][0]["expedition_value_bonus"] = 0.5f;
            });
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();

            // The world map button pressed while a window is open: that window closes, and the ship answers a tap.
            Interface.Instance.OpenArmyWindow();
            NewExpeditionWindow window = OpenFromTheShip();
            Assert.True(window.gameObject.activeSelf);
            // Sent empty: the message the code shows.
            window.SendExpedition();
            Assert.True(Interface.Instance.GetMessageWindow(1).gameObject.activeSelf);

            int squads = Player.UserUnits.Count, crystals = Player.DonateCurrency;
            int unit = AddUnits(window, 0, 1);

            // A commander bought with crystals, then put into the first commander slot.
            Field<ExpeditionCommanderSlot[]>(window, "commanderSlots")[0].PressAdd();
            ExpeditionAddCommander commanders = Field<ExpeditionAddCommander>(window, "addCommandersPanel");
            commanders.BuyCommander();
            Assert.True(PlayerLoop.RunUntil(() => commanders.GetComponentsInChildren<ExpeditionCommanderAddSlot>().Length == 1 && Idle(), 10f));
            JsonNode price = server.Static["expedition_commander_price"][0];
            Assert.Equal(crystals - (int)price["donate_currancy"], Player.DonateCurrency);
            commanders.GetComponentInChildren<ExpeditionCommanderAddSlot>().PressOnCard();
            Assert.NotEqual(-1, Field<ExpeditionCommanderSlot[]>(window, "commanderSlots")[0].CommanderID);

            // Sent: the squad leaves the army, the expedition is under way.
            window.SendExpedition();
            CurExpeditionWindow under = Interface.Instance.GetComponentInChildren<CurExpeditionWindow>(true);
            Assert.True(PlayerLoop.RunUntil(() => under.gameObject.activeSelf && Idle(), 10f));
            Assert.Equal(squads - 1, Player.UserUnits.Count);
            Assert.Equal(1, ExpeditionController.Instance.ExpeditionsCount);
            Assert.Equal(unit, ExpeditionController.Instance.CurExpedition.units[0].unit_id);
            Assert.Single(ExpeditionController.Instance.CurExpeditionCommaders);
            Assert.True(Field<CurExpeditionUnit[]>(under, "curExpeditionUnits")[0].gameObject.activeSelf);

            // Called back at once: it returns, and when back (its time up) the squad rejoins with the revenue of its first event.
            int gold = Player.Gold;
            under.ExpeditionReturn();
            Assert.True(PlayerLoop.RunUntil(() => ExpeditionController.Instance.ExpeditionsCount == 0 && Idle(), 15f));
            JsonNode complexity = server.Static["expedition_complexity"][0];
            JsonNode revenue = server.Static["expedition_revenue"].AsArray().First(r => (int)r["expedition_scenario_id"] == (int)complexity["expedition_scenario_id"]);
            Assert.Equal(squads, Player.UserUnits.Count);
            JsonNode commander = server.Static["expedition_commander"].AsArray().Single(c => (int)c["rank_id"] == (int)price["commander_rank_id"]);
            Assert.Equal(gold + (int)((int)complexity["revenue"] * (float)revenue["gold"] * (1f + (float)commander["gold_bonus"])), Player.Gold);
            Assert.Equal((int)complexity["expedition_exp"], Player.expeditionExp);
            Assert.True(window.gameObject.activeSelf);

            // The same squad sent again with no commander: its card's health is its plain expedition value.
            AddUnits(window, 0, 1);
            window.SendExpedition();
            Assert.True(PlayerLoop.RunUntil(() => under.gameObject.activeSelf && Idle(), 10f));
            JsonNode row = server.Static["units"].AsArray().First(u => (int)u["id"] == unit);
            Slider health = Field<Slider>(Field<CurExpeditionUnit[]>(under, "curExpeditionUnits")[0], "hpLine");
            Assert.Equal((int)row["squad_units_count"] * (int)row["levels"][0]["expedition_value"], health.maxValue);
        }
        [Fact]
        public void TwoSlotsOfOneUnitTypeSendTwoSquads()
        {
            // A swordsman's hire lasts a second: a second one hired in the quarters.
            server = Host.Program.Start(data, s => s.Static["conditions"].AsArray().First(c => (int)c["id"] == 19)["time"] = 1);
            ToCapital();
            Build(2);
            Interface.Instance.OpenSwordersWindow();
            BarrackWindow.Instance.barrackCards.First(c => c.ID == 1).PressCard();
            BarrackWindow.Instance.RightCard.PressHire();
            Assert.True(PlayerLoop.RunUntil(() => Player.UserUnits.Values.Count(u => u.unitID == 1 && u.unitIsHired) == 2, 10f));

            // One swordsman in each of two slots: both squads go, each in its own slot.
            NewExpeditionWindow window = OpenFromTheShip();
            int squads = Player.UserUnits.Count;
            Assert.Equal(AddUnits(window, 0, 1), AddUnits(window, 1, 1));
            window.SendExpedition();
            Assert.True(PlayerLoop.RunUntil(() => ExpeditionController.Instance.ExpeditionsCount == 1 && Idle(), 10f));
            Assert.Equal(squads - 2, Player.UserUnits.Count);
        }

        [Fact]
        public void ALostExpeditionIsBroughtBackForCrystalsAndAnAbandonedOneLosesItsUnits()
        {
            // One event only: the expedition is past all its events (lost) as soon as it leaves.
            server = Host.Program.Start(data, s =>
            {
                s.StaticVersion = 2;
                JsonArray complexity = s.Static["expedition_complexity"].AsArray();
                while (complexity.Count > 1)
                    complexity.RemoveAt(1);
            });
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
            NewExpeditionWindow window = OpenFromTheShip();
            int squads = Player.UserUnits.Count, crystals = Player.DonateCurrency;
            int unit = AddUnits(window, 0, 1);
            window.SendExpedition();
            CurExpeditionWindow under = Interface.Instance.GetComponentInChildren<CurExpeditionWindow>(true);
            Assert.True(PlayerLoop.RunUntil(() => under.gameObject.activeSelf && Idle(), 10f));
            // Past its event on the game's clock too, it shows as lost when the window opens again.
            Assert.True(PlayerLoop.RunUntil(() => TimeController.ServerTime >= ExpeditionController.Instance.CurExpedition.finish_timestamp, 5f));
            Interface.Instance.ExpeditionWindowState(false);
            OpenFromTheShip();
            Assert.True(Field<GameObject>(under, "expeditionLostButton").activeSelf);

            // Brought back for its return price; back home at once with its revenue.
            under.ExpeditionReturn();
            Assert.True(PlayerLoop.RunUntil(() => ExpeditionController.Instance.ExpeditionsCount == 0 && Idle(), 15f));
            JsonNode revenue = server.Static["expedition_revenue"][0];
            Assert.Equal(crystals - (int)server.Static["expedition_return_price"][0]["donate_currency"] + (int)(float)revenue["donate_currency"], Player.DonateCurrency);
            Assert.Equal(squads, Player.UserUnits.Count);

            // The window reopened empty: the returned squad is offered again; put into the second slot, it alone is sent.
            // Abandoned: the squad is lost.
            Assert.Equal(unit, AddUnits(window, 1, 1));
            window.SendExpedition();
            Assert.True(PlayerLoop.RunUntil(() => under.gameObject.activeSelf && Idle(), 10f));
            Assert.Equal(new[] { unit }, ExpeditionController.Instance.CurExpedition.units.Select(u => u.unit_id));
            under.Abandon();
            Assert.True(PlayerLoop.RunUntil(() => ExpeditionController.Instance.ExpeditionsCount == 0 && Idle(), 10f));
            Assert.Equal(squads - 1, Player.UserUnits.Count);
        }
    }
}
