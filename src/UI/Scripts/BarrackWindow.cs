/*
 * Runs the hire window for the four unit-producing buildings. A static CurrentMode selects the
 * building. SwitchToMode rebuilds the three navigation buttons around it, switches the timer card
 * holder and calls UpdateWindow, which refills the unit cards, the right-hand panel and the
 * BuildingID used for hire and speed-up requests. Selecting the same card twice in a row hires
 * that unit after checks for unlock, command points and resources. Hire start, stop and end events
 * from ServerController refresh the queue time, speed-up price and command point labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BarrackWindow : MonoBehaviour {

    /// <summary>
    /// Назначает нужные настройки ветки
    /// </summary>
    /// <param name="mode">На какую ветку переключатся</param>
    public static void SetMode(WindowMode mode)
    {
        // Set this before the window is enabled, since OnEnable switches to whatever CurrentMode
        // holds.
        CurrentMode = mode;
    }

    /// <summary>
    /// The numeric values serve as the unit type compared with BalanceController data and as the
    /// index passed to ArmyTimerController for timers and card containers.
    /// </summary>
    public enum WindowMode
    {
        Baracks = 1,
        Archery = 2,
        Ipodrom = 3,
        Artilery = 4
    };

    public GameObject TimeLeftHolder;
    public GameObject SpeedUpHolder;

    public Text NavButton1, NavButton2, NavButton3;
    public Image ButtonImage1, ButtonImage2, ButtonImage3;

    #region Singletone
    public static BarrackWindow Instance;
    #endregion

    public BarrackCard[] barrackCards;

    public Image BigIcon;
    public HireCard RightCard;
    public Image HireButton;

    public Text TimerLabel;
    public Text cmdPointsText;
    /// <summary>
    /// Static total shown by UpdateLabels; this class only reads it.
    /// </summary>
    public static int AllTimeLeft = 0;

    public Text FastHirePrice;

                        
    public RectTransform ActiveImage;

    private WindowMode Button1Mode;
    private WindowMode Button2Mode;
    private WindowMode Button3Mode;

    public GameObject HireListRoot;

    /// <summary>
    /// Holds the numeric value of the current mode; SwitchToMode uses SelectedType - 1 to pick the
    /// sound.
    /// </summary>
    int SelectedType = 1;
    public static WindowMode CurrentMode = WindowMode.Baracks;

    int CurID = 1;
    /// <summary>
    /// Building looked up for hire and speed-up requests; UpdateWindow sets it from the mode (2, 7,
    /// 8 or 6).
    /// </summary>
    int BuildingID = 2;

    /// <summary>
    /// ID of the unit card selected last; selecting the same ID again triggers a hire.
    /// </summary>
    int ActiveCard;

    [SerializeField]
    private SoundData[] sound;

	// Use this for initialization
	void Awake ()
    {
        Instance = this;

        // The int overload of UpdateLabels matches the event signature and ignores the value.
        ServerController.OnUnitHireEnd += UpdateLabels;
        ServerController.OnUnitHireStart += UpdateLabels;
        ServerController.OnUnitHireStop += UpdateLabels;
    }

    void OnEnable()
    {
        // Starts from the Baracks layout; SwitchToMode then overwrites these for the actual
        // CurrentMode.
        Button1Mode = WindowMode.Archery;
        Button2Mode = WindowMode.Ipodrom;
        Button3Mode = WindowMode.Artilery;

        SwitchToMode(CurrentMode);
        ArmyTimerController.Instance.resetInvoke(true, 1);
        UpdateWindow();
    }

    void OnDisable()
    { 
        ArmyTimerController.Instance.resetInvoke(true,2);
    }
    public void PressHire(int UnitID)
    {      
        // A hire goes ahead only for an opened unit whose command point cost fits and whose
        // creation condition is met.
        bool isUnitReady = BalanceController.Instance.IsUnitOpened(UnitID);

        if (isUnitReady)
        {           
            // && short-circuits, so the resource check does not run when command points are short.
            if (DoesFitPointsLimit(UnitID) && CheckHirePrice(UnitID))
            {
                // The request carries the server-side DynamicID of the building for the current
                // mode.
                ServerController.Instance.startHire(UnitID, CapitalController.Instance.GetBuilding(BuildingID).DynamicID);              
            }
        }
        else
        {
            LogController.Log("Unit not avaliable", LogController.LogType.Info);
        }
        
    }

    public void PlayBarrackAnim(int ID)
    {
        barrackCards[ID].PlayAnim();
    }

    public bool DoesFitPointsLimit(int UnitID)
    {
        UnitInfo unitInfoByID = BalanceController.Instance.GetUnitInfo(UnitID);

        int newUnitCost = unitInfoByID.command_points;

        // Free points are the cap minus the cost of the current army, e.g. 20 - 14 = 6: a unit
        // costing 5 fits, while one costing 7 shows the need-points dialog and returns false.
        int currentPointsLimit = Player.CommandPoints - Player.Instance.GetArmyCost();

        // An exactly equal cost still fits.
        if (currentPointsLimit >= newUnitCost)
        {
            return true;
        }
        else
        {
            Interface.Instance.ShowNeedArmyPoints(currentPointsLimit, newUnitCost);
            return false;
        }
    }

    public bool CheckHirePrice(int UnitID)
    {
        UnitInfo unitInfoByID = BalanceController.Instance.GetUnitInfo(UnitID);

        // The price comes from the create condition of the unit's current level, not from level 0
        // as on the cards.
        UnitInfo.UnitLevelInfo level = unitInfoByID.GetUnitLevel(unitInfoByID.level);

        ConditionInfo cInfo = BalanceController.Instance.getConditionInfo(level.create_condition_id);

        return Interface.Instance.HasEnoughRes(cInfo);
    }

    public void UpdateLabels(int Type)
    {
        UpdateLabels();
    }

	public void UpdateLabels ()
    {
        // The remaining time of the current mode's queue is turned into the donate-currency price
        // of speeding it up.
        int time = ArmyTimerController.Instance.GetTypedTimer((int)CurrentMode);

        SpeedUpInfo sInfo = BalanceController.Instance.GetSpeedUpInfo(time);

        FastHirePrice.text = "" + sInfo.DonateCurrencyPrice;

        // An empty wait container for this mode hides both the queue time and the speed-up button.
        if (ArmyTimerController.Instance.CardWaitContainer[(int)CurrentMode].childCount <= 0)
        {
            TimeLeftHolder.SetActive(false);
            SpeedUpHolder.SetActive(false);
        }
        else
        {
            TimeLeftHolder.SetActive(true);
            SpeedUpHolder.SetActive(true);

            TimerLabel.text = MainController.SecondsToTimer(AllTimeLeft, true);
        }

        
            // Shows the army cost over the command point cap, e.g. "14/20".
            cmdPointsText.text = MutableString.Start.Add(Player.Instance.GetArmyCost()).Add("/").Add(Player.CommandPoints).ToString();

    }

    public void Close()
    {
        // Close cancels steps 3 and 4 of the hire tutorial; Back closes without touching the
        // tutorial.
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 3, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 4, AdditionalTutor.CHECK_TYPE.CANCEL);

        Interface.Instance.CloseBarackWindow();
    }

    public void Back()
    {
        Interface.Instance.CloseBarackWindow();
    }

    private void CheckIfActiveState(int id)
    {
        if (barrackCards[id].ID == ActiveCard)
        {
        }
    }

    private void UpdateWindow()
    {
        int unitType = (int)CurrentMode;

        ActiveImage.gameObject.SetActive(false);

        // Order: cards are filled first, then the right panel shows the first unit of this type,
        // then BuildingID is chosen and the labels are refreshed.
        updateUnitsCard(unitType);

        int listStartIndex = getStartIndex(unitType);
        UpdateRightPanel(listStartIndex);

        // Same mode-to-building mapping as GetButtonBuildingID.
        if (CurrentMode == WindowMode.Baracks)
        {
            BuildingID = 2;
        }
        else if (CurrentMode == WindowMode.Archery)
        {
            BuildingID = 7;
        }
        else if (CurrentMode == WindowMode.Artilery)
        {
            BuildingID = 8;
        }
        else if (CurrentMode == WindowMode.Ipodrom)
        {
            BuildingID = 6;
        }

        UpdateLabels();

        if (barrackCards.Length > 0)
        {
            ArmyTimerController.Instance.UpdateTimes();
        }

        LogController.Log("Building id" + BuildingID,LogController.LogType.Info);
    }  

    private int getStartIndex(int type)
    {
        // Type 1 gives 1, 2 gives 9, 3 gives 17 and 4 gives 25; the result is used as a unit ID
        // key, and a type outside 1..4 throws IndexOutOfRangeException.
        int[] startList = { 1, 9, 17, 25 };

        return startList[type - 1];
    }

    private void updateUnitsCard(int unit_type)
    {
        Dictionary<int, UnitInfo> dict = BalanceController.Instance.UnitsList;

        int t = 0;

        // Cards are filled in dictionary enumeration order; t counts every unit of the type,
        // including ones hidden because they are not ready, so a hidden unit still takes its slot.
        foreach (KeyValuePair<int,UnitInfo> pair in dict)
        {
            if (pair.Value.unitType == unit_type)
            {
                int unitID = pair.Key;

                barrackCards[t].SetUnitType(unit_type, pair.Key, pair.Value.levelsList[0].create_condition_id,pair.Value.level);
                barrackCards[t].CheckAvaliable();
                if (BalanceController.Instance.isUnitReady(unitID))
                {
                    barrackCards[t].gameObject.SetActive(true);
                }
                else
                {
                    barrackCards[t].gameObject.SetActive(false);
                }
                
                t++;
            }
        }

        // Leftover cards are hidden so units from the previously shown mode don't remain visible.
        for(; t < barrackCards.Length; t++)
        {
            barrackCards[t].gameObject.SetActive(false);
        }
    }

    public void PressNavigation(int number)
    {
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 3, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 4, AdditionalTutor.CHECK_TYPE.CANCEL);
        // Buttons 1 and 2 map directly; any other number uses button 3.
        WindowMode selectedMode = (number == 1) ? Button1Mode : ((number == 2) ? Button2Mode : Button3Mode);
        int buttonID = GetButtonBuildingID(selectedMode);
        CapitalBuilding building = CapitalController.Instance.GetBuilding(buttonID);

        // A button whose building the player lacks does nothing; SetButtonState greys it.
        if (building != null)
        {
            SwitchToMode(selectedMode);
        }
    }

    public void SwitchToMode(WindowMode mode)
    {
        CurrentMode = mode;

        // Each branch gives the three nav buttons the other three modes in enum order and sets
        // SelectedType to the mode's value; a mode outside the four keeps the previous buttons and
        // SelectedType.
        if (mode == WindowMode.Baracks)
        {
            Button1Mode = WindowMode.Archery;
            Button2Mode = WindowMode.Ipodrom;
            Button3Mode = WindowMode.Artilery;

            SelectedType = 1;
        }
        else if (mode == WindowMode.Archery)
        {
            Button1Mode = WindowMode.Baracks;
            Button2Mode = WindowMode.Ipodrom;
            Button3Mode = WindowMode.Artilery;

            SelectedType = 2;
        }
        else if (mode == WindowMode.Ipodrom)
        {
            Button1Mode = WindowMode.Baracks;
            Button2Mode = WindowMode.Archery;
            Button3Mode = WindowMode.Artilery;

            SelectedType = 3;
        }
        else if (mode == WindowMode.Artilery)
        {
            Button1Mode = WindowMode.Baracks;
            Button2Mode = WindowMode.Archery;
            Button3Mode = WindowMode.Ipodrom;

            SelectedType = 4;
        }

        ArmyTimerController.Instance.ActivateCardHolder(SelectedType);

        ArmyTimerController.Instance.UpdateUnitsHire();

        SetButtonState(ButtonImage1, Button1Mode);
        SetButtonState(ButtonImage2, Button2Mode);
        SetButtonState(ButtonImage3, Button3Mode);

        // The sound array needs at least four entries, one per mode.
        UISound.PlaySoundData(sound[SelectedType - 1]);

        UpdateLabels();
        UpdateInterface();
        UpdateWindow();
    }

    public void SetButtonState(Image ButtonImage, WindowMode mode)
    {
        int buildButtonID = GetButtonBuildingID(mode);
        CapitalBuilding building = CapitalController.Instance.GetBuilding(buildButtonID);

        if (building != null)
        {
            ButtonImage.material = null;
        }
        else
        {
            ButtonImage.material = Interface.Instance.GreyMaterial;
        }        
    }

    /// <summary>
    /// Returns 0 for a mode outside the four.
    /// </summary>
    public int GetButtonBuildingID(WindowMode mode)
    {
        if (mode == WindowMode.Archery)
        {
            return 7;
        }
        else if (mode == WindowMode.Artilery)
        {
            return 8;
        }
        if (mode == WindowMode.Baracks)
        {
            return 2;
        }
        if (mode == WindowMode.Ipodrom)
        {
            return 6;
        }

        return 0;
    }

    private void UpdateInterface()
    {
        NavButton1.text = GetButtonName(Button1Mode);
        NavButton2.text = GetButtonName(Button2Mode);
        NavButton3.text = GetButtonName(Button3Mode);

        // The title keys match those in GetButtonName.
        if (CurrentMode == WindowMode.Baracks)
        {
            MainPanel.Instance.WindowTitle.text = TextController.Instance.getText("Building2.Quarters");
        }
        else if (CurrentMode == WindowMode.Archery)
        {
            MainPanel.Instance.WindowTitle.text = TextController.Instance.getText("Building7.Shooting_range");
        }
        else if (CurrentMode == WindowMode.Ipodrom)
        {
            MainPanel.Instance.WindowTitle.text = TextController.Instance.getText("Building6.Stable");
        }
        else if (CurrentMode == WindowMode.Artilery)
        {
            MainPanel.Instance.WindowTitle.text = TextController.Instance.getText("Building8.Gunsmith");
        }
    }

    public string GetButtonName(WindowMode mode)
    {
        if (mode == WindowMode.Archery)
        {
            return TextController.Instance.getText("Building7.Shooting_range");
        }
        else if (mode == WindowMode.Artilery)
        {
            return TextController.Instance.getText("Building8.Gunsmith");
        }
        if (mode == WindowMode.Baracks)
        {
            return TextController.Instance.getText("Building2.Quarters");
        }
        if (mode == WindowMode.Ipodrom)
        {
            return TextController.Instance.getText("Building6.Stable");
        }

        return string.Empty;
    }

    /// <summary>
    /// The parameter is a unit ID and must be a key in UnitsList, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    private void UpdateRightPanel(int unitID)
    {
        UnitInfo info = BalanceController.Instance.UnitsList[unitID];

        CurID = unitID;
        RightCard.SetInfo(info, unitID, false);
        bool isReady = BalanceController.Instance.IsUnitOpened(unitID);

        // The grey hire button only marks a locked unit; PressHire checks the unlock again.
        if (isReady)
        {
            HireButton.material = null;
        }
        else
        {
            HireButton.material = Interface.Instance.GreyMaterial;
        }


        UpdateProfileInfo();
    }

    private void UpdateProfileInfo()
    {
        BigIcon.sprite = Storage.Instance.getUnitIco(CurID);
    }

    public  void PressBaracks()
    {
        // Unlike SwitchToMode, these Press handlers leave the nav buttons, title, card holder and
        // sound as they were.
        CurrentMode = WindowMode.Baracks;
        UpdateWindow();
        LogController.Log("Barracks", LogController.LogType.Info);
    }

    public  void PressArchery()
    {
        CurrentMode = WindowMode.Archery;
        UpdateWindow();
        LogController.Log("Archery", LogController.LogType.Info);
    }

    public  void PressIpodrom()
    {
        CurrentMode = WindowMode.Ipodrom;
        UpdateWindow();
        LogController.Log("Ipordom", LogController.LogType.Info);
    }
    public  void PressArtillery()
    {
        CurrentMode = WindowMode.Artilery;
        UpdateWindow();
        LogController.Log("Artillery",LogController.LogType.Info);
    }

	public void SelectCard(int ID)
    {
        LogController.Log("Select Card" + ID,LogController.LogType.Info);
        // The first selection only highlights the card, and a second selection of the same card
        // hires it; the panel and highlight update either way.
        if (ActiveCard != ID)
        {
            ActiveCard = ID;
        }
        else
        {
            PressHire(ID);
        }

        SelectedType = (int)CurrentMode;
        
        UpdateRightPanel(ID);

        SetActiveCard();
	}

    public void SetActiveCard()
    {
        foreach(BarrackCard card in barrackCards)
            {
            // If no card has the ActiveCard ID, the highlight keeps its last state.
            if (card.ID == ActiveCard)
            {
                if (BalanceController.Instance.IsUnitOpened(ActiveCard))
                {
                    ActiveImage.anchoredPosition = card.thisRect.anchoredPosition;
                    ActiveImage.gameObject.SetActive(true);
                }
                else
                {
                    ActiveImage.gameObject.SetActive(false);
                } 
            }
        }
    }

    public void PressSpeedUp()
    {
        LogController.Log("Speed Up", LogController.LogType.Info);

        // BuildingID is the one UpdateWindow chose for the last mode shown; nothing is sent if the
        // player has no such building.
        CapitalBuilding building = CapitalController.Instance.GetBuilding(BuildingID);

        LogController.Log("Building ID " + BuildingID, LogController.LogType.Info);
        
        if (building != null)
        {
            LogController.Log("Server Building ID" + building.DynamicID, LogController.LogType.Info);
            ServerController.Instance.DonateFastHire(building.DynamicID); 
        }
    }
}
