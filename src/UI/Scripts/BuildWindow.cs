/*
 * Shows the in-city build screen for MainController's current city. cityInfoUpdate gives each
 * building card an ID from the buildings the city allows and refreshes the cards, the title and
 * the built/max count. It then finds the nearest captured city in each direction for the neighbour
 * labels. Building goes through a confirm dialog: PressBuild remembers the ID, and PressOk sends
 * it with the city ID to the server. changeCity makes a stored neighbour the current city and
 * repeats the update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildWindow : MonoBehaviour
{
    public static BuildWindow Instance;

    #region text controll
    public Text BuildedLabel;
    public Text BuildedNextLabel;
    public Text BuildedPrevLabel;
    public Text nextCityNameLabel;
    public Text prevCityNameLabel;
    #endregion

    public SlotContainer slotContainer;
   
    public List<BuildingCard> CardList = new List<BuildingCard>();
    /// <summary>
    /// Stays -1 until PressBuild stores a card's ID; PressOk sends whatever value is stored.
    /// </summary>
    int curBuildID = -1;
    [SerializeField]
    private Sprite[] CurrencySprites;
    public Sprite[] buildBG;
    public BuildConfirmDialog ConfirmWindow;

    /// <summary>
    /// Step added to the city ID by loadCity on each try.
    /// </summary>
    private const int DIRECTION_LEFT = -1;
    private const int DIRECTION_RIGHT = +1;

    [HideInInspector]
    public bool isBlockBuild;

    private CityBalance nextCity;
    private CityBalance prevCity;


    // Use this for initialization
    void Awake ()
    {
	    Instance = this;
	}

    void OnEnable()
    {
        cityInfoUpdate();

    }

    public void cityInfoUpdate()
    {
        // IDs must be assigned before UpdateCards so each card reads its new building.
        setIdByCityType();
        UpdateCards();
        MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(MainController.Instance.CurrentCity._Name);

        int Builded = MainController.Instance.CurrentCity.buildingsInCity.Count;
        int MaxBuilded = MainController.Instance.CurrentCity.MaxBuildingsCount;

        string buildLabel = TextController.Instance.getText("Label_Builded");
        BuildedLabel.text = MutableString.Start.Add(buildLabel).Add(":").Add(Builded).Add("/").Add(MaxBuilded).Build();

        slotContainer.setSlots(Builded, MaxBuilded);

        loadCity(DIRECTION_LEFT);
        loadCity(DIRECTION_RIGHT);
    }

    public void Close()
    {
        closeMessage();
        Interface.Instance.CloseBuildCityWindow();
    }

    public void Back()
    {
        closeMessage();
        Interface.Instance.CloseBuildCityWindow();
    }

    public Sprite getSprite(ResType type)
    {
        // CurrencySprites must be ordered by the numeric value of ResType.
        return CurrencySprites[((int)type)];
    }

    public void PressBuild(int ID)
    {
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, 2, AdditionalTutor.CHECK_TYPE.ACTION);
        curBuildID = ID;
        ShowConfirm(true);
    }

    public void ShowConfirm(bool value)
    {
        if (value && isBlockBuild)
        {
            return;
        }
        ConfirmWindow.gameObject.SetActive(value);
    }

    public void PressCancel()
    {
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, 3, AdditionalTutor.CHECK_TYPE.CANCEL);
        ShowConfirm(false);
    }

    public void PressOk()
    {
        ServerController.Instance.StartBuildInCity(MainController.Instance.CurrentCity.ID, curBuildID);
        ShowConfirm(false);
    }

    public void CloseConfirm()
    {
        ShowConfirm(false);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, 3, AdditionalTutor.CHECK_TYPE.CANCEL);
    }

    public void UpdateCards()
    {
        int t = 0;
        foreach (var item in CardList)
        {
            item.UpdateInfo();
            t++;
        }
    }

    public void closeMessage()
    {
        ConfirmWindow.gameObject.SetActive(false);
    }

    private void setIdByCityType()
    {
        List<BuildingInfo> possible_buildings = MainController.Instance.CurrentCity.DefinePossibleBuildings();
        CityBalance city = MainController.Instance.CurrentCity;


        // Cards past the end of the allowed list keep the IDs they had before.
        for (int j = 0; j < CardList.Count; j++)
        {
            if (j >= 0 && j < possible_buildings.Count)
            {
                BuildingInfo buildingInfo = possible_buildings[j];
                    CardList[j].ID = buildingInfo.ID;
            }
        }
    }

    public void loadCity(int direction)
    {
        CityBalance currentCity = MainController.Instance.CurrentCity;

        bool hasCity = false;
        CityBalance city = null;
        MapInfo curMap = Storage.Instance.GetMapInfo(MapController.Instance.IslandID);
        int cityCount = curMap.GetCityCount();

        // When the next ID reaches the breakpoint it wraps: going left, 0 becomes cityCount - 1;
        // going right, cityCount becomes 1.
        int breakpoint = (direction == DIRECTION_LEFT ? 0 : cityCount);
        int newIndex = (direction == DIRECTION_LEFT ? cityCount - 1 : 1);

        // Tries cityCount IDs. With cityCount 5 and current ID 2, going right visits 3, 4, 1, 2,
        // 3, and going left visits 1, 4, 3, 2, 1, so the current city itself can be the result.
        for (int i = 0, cityid = currentCity.ID + direction; i < cityCount; i++, cityid += direction)
        {
            if (cityid == breakpoint)
            {
                cityid = newIndex;
            }

            city = BalanceController.Instance.GetCityBalance(cityid);

            // Only cities with Captured == 1 count; missing balances and other cities are skipped.
            if (city == null || city.Captured != 1)
            {
                continue;
            }

            hasCity = true;

            break;
        }

        // If none is found, prevCity or nextCity and its labels keep their earlier values.
        if (hasCity && city != null)
        {
            if (direction == DIRECTION_LEFT)
            {
                prevCity = city;
                prevCityNameLabel.text = TextController.Instance.getText(prevCity._Name);

                BuildedPrevLabel.text = prevCity.buildingsInCity.Count + "/" + prevCity.MaxBuildingsCount;
            }
            else
            {
                nextCity = city;
                nextCityNameLabel.text = TextController.Instance.getText(nextCity._Name);
                BuildedNextLabel.text = nextCity.buildingsInCity.Count + "/" + nextCity.MaxBuildingsCount;
            }
        }
    }

    public void changeCity(bool isMoveForward)
    {
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, 2, AdditionalTutor.CHECK_TYPE.CANCEL);

        // Uses the neighbours stored by the last loadCity calls.
        MainController.Instance.SetCurrentCity((isMoveForward ? nextCity : prevCity));

        cityInfoUpdate();
    }
}
