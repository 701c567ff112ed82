using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The capital and its builders through the program as the start joins it: the map's buildings and free places, the
    // build buttons, the town hall's list, the building window, the builders window; the server keeps prices and timers.
    public class CapitalTests : ProgramRun
    {
        /// <summary>
        /// Conditions are found by their id, not by their place in the array. First throws if no
        /// condition has that id, so a missing id fails at setup.
        /// </summary>
        static JsonNode Condition(GameServer.Server s, int id) => s.Static["conditions"].AsArray().First(c => (int)c["id"] == id);

        /// <summary>
        /// The key is the same "building.place" string the tests tap. An unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        static CapitalBuildingObject OnMap(string key) => CapitalController.Instance.capitalBuildingObjects[key];

        // The building window's build of a free place (the building on it tapped, then its build button).
        static void BuildOn(string place)
        {
            // The building is tapped first so that the build buttons belong to it. The building
            // window then builds what they opened.
            OnMap(place).ShowBuilding();
            CapitalMap.Instance.BuildButtons.GetComponent<BuildButtons>().Build();
            CapitalBuildingWindow.Instance.Build();
        }

        /// <summary>
        /// A building not on the map yet is null, and null &gt; 0 is false, so it counts as not
        /// running.
        /// </summary>
        static bool Running(int id) => CapitalController.Instance.GetBuilding(id)?.UpgradeTime > 0;

        [Fact]
        public void TownHallUpgradedAndSpedUpBarracksBuiltByItsTimer()
        {
            // The town hall's upgrade (condition 9) lasts long enough to be paid for; the barracks (condition 10) a second.
            server = Host.Program.Start(data, s => { Condition(s, 9)["time"] = 1000; Condition(s, 10)["time"] = 1; });
            ToCapital();
            MainPanel hud = MainPanel.Instance;

            // The town hall tapped, its upgrade button, the window's upgrade: its price leaves the HUD, its timer runs.
            OnMap("1.0").ShowBuilding();
            CapitalMap.Instance.BuildButtons.GetComponent<BuildButtons>().Upgrade();
            CapitalBuildingWindow.Instance.Upgrade();
            // RunUntil returns false once its 10 seconds pass, so the assert fails instead of the
            // test hanging.
            Assert.True(PlayerLoop.RunUntil(() => Running(1), 10f));
            Assert.Equal("500", hud.GoldLabel.text);
            Assert.Equal("500", hud.ProvisionLabel.text);
            // (The client's clock counts whole seconds from the server's last timestamp: it may lag the server by one.)
            Assert.InRange(CapitalController.Instance.GetBuilding(1).UpgradeTime - TimeController.ServerTime, 990, 1001);

            // A house's free place while the only builder works: the builders message, nothing built.
            BuildOn("3.5");
            Assert.True(Interface.Instance.GetMessageWindow((int)WindowMessegeType.ModelConvert).gameObject.activeSelf);
            Assert.Null(CapitalController.Instance.GetBuilding(3));

            // The running upgrade tapped: its speed-up button, pressed, pays the crystals its time left costs; level 2
            // gives 40 command points.
            OnMap("1.0").ShowBuilding();
            CapitalMap.Instance.BuildButtons.GetComponent<BuildButtons>().SpeedUp();
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(1).Level == 2, 10f));
            Assert.False(Running(1));
            Assert.Equal("45", hud.CrystalLabel.text);
            Assert.EndsWith("/40", hud.CommandPointsLabel.text);

            // The house (600 gold) with 500: the need-resources window names the 100 missing, nothing is sent.
            BuildOn("3.5");
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);
            // The house costs 600 and 500 gold is left, so 600 - 500 = 100 is missing.
            Assert.Equal("100", Interface.Instance.GetResourceMessage().PointsLabel.text);
            Assert.Null(CapitalController.Instance.GetBuilding(3));

            // The barracks from the town hall's list: paid, built by its timer, standing on the map instead of its place.
            Assert.True(OnMap("2.0").GetComponentInChildren<BuildingPlace>(true).gameObject.activeSelf);
            Interface.Instance.OpenTownHallWindow();
            TownHallBuilding barracks = Interface.Instance.TownhallWindow.GetComponentsInChildren<TownHallBuilding>().First(c => c.buildID == 2);
            // 500 gold before the barracks, less its 450, leaves the 50 checked below.
            Assert.Equal("450", barracks.transform.Find("buildCost").GetComponent<Text>().text);
            barracks.OpenCurrent();
            CapitalBuildingWindow.Instance.Build();
            Assert.True(PlayerLoop.RunUntil(() => Running(2), 10f));
            Assert.Equal("50", hud.GoldLabel.text);
            // Both are awaited: the level alone does not show that the map has put the building in
            // its place.
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(2).Level == 1 && OnMap("2.0").ThisRenderer.enabled, 10f));
            Assert.False(Running(2));
            Assert.False(OnMap("2.0").GetComponentInChildren<BuildingPlace>(true).gameObject.activeSelf);
        }

        [Fact]
        public void BuilderBoughtWithCrystalsLetsTwoBuildsRun()
        {
            // The first level's reward gives the player 150 crystals. The 100-crystal builder
            // leaves 50, which is short of the 200-crystal one.
            server = Host.Program.Start(data, s => s.Static["exp_level"][0]["reward_donate_currency"] = 150);
            ToCapital();
            BuilderController builders = OnlineBuffer.Instance.builderController;
            Text free = builders.transform.Find("freeBuildersCount").GetComponent<Text>();

            // The builders window's cards show the builders' prices once open; the first paid builder bought and confirmed.
            Interface.Instance.BuildersWindowState(true);
            BuilderCard card = Interface.Instance.GetComponentsInChildren<BuilderCard>()[1];
            // The prices fill in only after the window opens, so the test waits for them before
            // buying.
            Assert.True(PlayerLoop.RunUntil(() => card.GetComponentsInChildren<Text>().Any(t => t.text == "100"), 5f));
            card.BuyBuilder(0);
            Assert.True(builders.transform.Find("confirmWindow").gameObject.activeSelf);
            builders.BuyConfirmed();
            // One more builder raises the free count to 2 of 4.
            Assert.True(PlayerLoop.RunUntil(() => Player.DonateCurrency == 50 && free.text == "2 / 4", 5f));

            // The other builder of that card costs 200: the need-resources window, nothing bought. The store leaves it unpaid.
            card.BuyBuilder(1);
            Assert.True(Interface.Instance.ResourceMessage.activeSelf);
            Interface.Instance.GetComponentInChildren<PriceUpdater>().GetComponent<Button>().onClick.Invoke();
            // The condition is never true: this only runs the loop for a second, so a late answer
            // would still show in the checks below.
            PlayerLoop.RunUntil(() => false, 1f);
            Assert.Equal(50, Player.DonateCurrency);
            Assert.Equal("2 / 4", free.text);

            // Two builds run at once: the town hall's upgrade and the barracks.
            OnMap("1.0").ShowBuilding();
            CapitalMap.Instance.BuildButtons.GetComponent<BuildButtons>().Upgrade();
            CapitalBuildingWindow.Instance.Upgrade();
            Assert.True(PlayerLoop.RunUntil(() => Running(1), 10f));
            BuildOn("2.0");
            // Both builders are busy, so none are free.
            Assert.True(PlayerLoop.RunUntil(() => Running(1) && Running(2) && free.text == "0 / 4", 10f));
        }
    }
}
