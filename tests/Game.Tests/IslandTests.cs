using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Island travel through the program as the start joins it: the island's cities captured (here island 1 is city 1
    // alone), the next island's button and message, the next island's map, cities and battle maps; its location list.
    public class IslandTests : CampaignRun
    {
        [Fact]
        public void TheNextIslandOpensOnceItsLastCityIsTakenAndListsItsCities()
        {
            Login(OneCityIsland);

            // Before the island is done: no next island button; asked for anyway, the island stays.
            Assert.False(MainPanel.Instance.NextIslandButton.activeSelf);
            Interface.Instance.PressNextIsland();
            // The condition never holds, so this always runs the full half second, giving the
            // refused request time to act.
            PlayerLoop.RunUntil(() => false, 0.5f);
            Assert.Equal(1, MapController.Instance.IslandID);

            // The island's last city (confirmed) captured: closing the victory shows the next island message and button.
            Capture(1);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            // The cast throws if message window 2 is not the next island message.
            NextIslandMessage message = (NextIslandMessage)Interface.Instance.GetMessageWindow(2);
            Assert.True(message.gameObject.activeSelf);
            Assert.True(MainPanel.Instance.NextIslandButton.activeSelf);

            // Its Go: island 2's map with its cities (city 5 open), its battle maps downloaded; the button hides.
            message.Go();
            // Both the island's id and its battle maps' bundle must be in place before the map is
            // checked.
            Assert.True(PlayerLoop.RunUntil(() => MapController.Instance.IslandID == 2 && BundleController.Instance.CheckBundle(BundleController.Bundle_path + "island_2"), 10f));
            Assert.Equal(new[] { 5, 6, 7, 8 }, MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().Select(b => b.StaticCityID).OrderBy(id => id));
            Assert.Equal(BuildingStatus.Avaliable, City(5).CurrentStatus);
            Assert.False(MainPanel.Instance.NextIslandButton.activeSelf);

            // The location window lists island 2's cities, two a side; city 5's card opens its capture window.
            Interface.Instance.OpenLocationWindow();
            LocationWindow locations = Interface.Instance.LocationWindow.GetComponent<LocationWindow>();
            // Left list first, then right, active cards only; the ids come out in that order.
            Assert.Equal(new[] { "5", "6", "7", "8" }, locations.leftList.listItems.Concat(locations.rightList.listItems).Where(i => i.gameObject.activeSelf).Select(i => i.cityID.text));
            // The first card, city 5's, is checked for a red background.
            Assert.Equal(Color.red, locations.leftList.listItems[0].cityBG.color);
            locations.leftList.listItems[0].PressOnCard();
            Assert.True(Interface.Instance.CityCaptureWindow.activeSelf);
            Assert.Equal(5, MainController.Instance.CurrentCity.ID);
        }
    }
}
