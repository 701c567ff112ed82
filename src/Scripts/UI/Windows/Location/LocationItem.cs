/*
 * Fills one row of the location list from a CityBalance and handles clicks on it. setLocationCity
 * stores the city and sets its name, the count of built against maximum buildings, the summed tax
 * rewards, a status color and the ID. PressOnCard uses the stored city, so it relies on
 * setLocationCity having run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationItem : MonoBehaviour
{
    public Text cityName;
    public Text cityBuilded;

    public Text cityRewardGold;

    public Text cityRewardCrystals;
    public Text cityID;

    public Image cityBG;

    private CityBalance c;
    private bool isIgnoreClick;

    /// <summary>
    /// Available from the component's context menu in the editor to attach PressOnCard to the
    /// Button's click event.
    /// </summary>
    [ContextMenu("Set Action")]
    private void SetAction()
    {
        GetComponent<Button>().onClick.AddListener(PressOnCard);
    }


    public void setLocationCity(CityBalance city)
    {
        c = city;
        cityName.text = TextController.Instance.getText(city._Name);
        cityBuilded.text = city.buildingsInCity.Count + " / " + city.MaxBuildingsCount;

        var gold = 0;
        var crystal = 0;

        // Each building's type picks a reward, and that reward's gold and crystal tax bonuses are
        // added up for the row.
        foreach (var build in city.buildingsInCity)
        {
            var buildId = BalanceController.Instance.BuildingList[build.BuildingType].RewardID;

            var reward = BalanceController.Instance.getRewardInfo(buildId);

            gold += reward.TaxBonusGold;
            crystal += reward.TaxBonusCrystal;
        }

        var cityStatus = MapController.Instance.GetCityByID(c.ID).CurrentStatus;
        // Captured cities show green, available ones red, and any other status a transparent
        // background.
        cityBG.color = cityStatus == BuildingStatus.Captured ? Color.green :
            cityStatus == BuildingStatus.Avaliable ? Color.red : Color.clear;
        isIgnoreClick = cityStatus == BuildingStatus.NotAvaliable ? true : false;

        cityRewardGold.text = gold.ToString();
        cityRewardCrystals.text = crystal.ToString();

        cityID.text = c.ID.ToString();
    }

    /// <summary>
    /// Unavailable cities ignore clicks. Otherwise it switches to the world map, moves to the city,
    /// makes it the current city and presses it, in that order.
    /// </summary>
    public void PressOnCard()
    {
        if (isIgnoreClick)
            return;

        Interface.Instance.ToWorldMap();
        MapController.Instance.MoveToBuilding(MapController.Instance.GetCityByID(c.ID));
        MainController.Instance.CurrentCity = c;
        MapController.Instance.PressCity(c.ID);
    }
}
