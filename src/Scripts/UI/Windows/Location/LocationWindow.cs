/*
 * On enable, shows the current island's title, its built-building count and its cities split
 * between two lists. It also shows the names of the player's island and the next one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class LocationWindow : MonoBehaviour
{
    public Text LeftLabel;
    public Text LeftCount;
    public Text RightLabel;
    public Text RightCount;

    public Text curCount;

    public LocationList leftList;
    public LocationList rightList;

    void OnEnable()
    {
        updateInfo();
    }

    private void updateInfo()
    {
        var curIsland = BalanceController.Instance.GlobalIslandList[MapController.Instance.IslandID];
        var allCities = 0;

        MainPanel.Instance.WindowTitle.text = MutableString.Start.Add(TextController.Instance.getText("Label_Location"))
            .Add(" ").Add(MapController.Instance.IslandID).Build();

        var bS = TextController.Instance.getText("Label_Builded");
        // getBuildingsCount writes the city total into allCities through ref. The value is
        // appended after that call, so the total is already filled in.
        curCount.text = MutableString.Start.Add(bS).Add(": ").Add(curIsland.getBuildingsCount(ref allCities)).Add(" / ")
            .Add(allCities).Build();

        var citiesToDraw = new List<CityBalance>();

        foreach (var cityId in curIsland.CityList)
        {
            var c = BalanceController.Instance.GetCityBalance(cityId);

            citiesToDraw.Add(c);
        }


        // The left list takes half the cities, rounded down, and removes them. The right list then
        // gets all that remain. Example: 7 cities give 3 on the left and 4 on the right.
        leftList.setListItems(citiesToDraw.Count / 2, ref citiesToDraw);
        rightList.setListItems(citiesToDraw.Count, ref citiesToDraw);


        // This check uses the player's island, but the label shows the name of the island
        // currently on the map.
        var leftIslandInfo = BalanceController.Instance.GetIsland(Player.IslandID);
        if (leftIslandInfo != null) LeftLabel.text = TextController.Instance.getText(curIsland._Name);

        var righIslandInfo = BalanceController.Instance.GetIsland(Player.IslandID + 1);
        if (righIslandInfo != null) RightLabel.text = TextController.Instance.getText(righIslandInfo._Name);
    }


    /// <summary>
    /// Only refreshes the window again, so the flag has no effect on what is shown.
    /// </summary>
    public void changeCity(bool isMoveForward)
    {
        updateInfo();
    }

    public void Close()
    {
        Interface.Instance.CloseLocationWindow();
    }
}
