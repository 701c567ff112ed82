/*
 * Runs the academy window, which lists units of one type on a fixed pool of AcademiaCard objects
 * and upgrades them. Opening the window or switching a tab sets SelectedType and refills the pool
 * from BalanceController.UnitsList. Clicking a card calls SelectCard, which highlights an
 * available card on the first click and calls PressUpgrade on a second click. PressUpgrade checks
 * that the unit is opened, that the required capital building exists at the required level and
 * that resources suffice, then asks ServerController to level the unit; the server's OnUnitUpgrade
 * event then reaches ServerUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class AcademiaWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several windows exist, cards reach the last one to awake.
    /// </summary>
    public static AcademiaWindow Instance;
    public GameObject AcademiaCardPrefab;
    public GameObject CardListRoot;
    BarrackWindow.WindowMode Button1Mode;
    BarrackWindow.WindowMode Button2Mode;
    BarrackWindow.WindowMode Button3Mode;

    public Text NavButton1;
    public Text NavButton2;
    public Text NavButton3;
    public Text NavButton4;
    public Image[] NavButtons;
    public Sprite Regular;
    public Sprite Highlighted;
    /// <summary>
    /// Static and shared by every instance. It is written by SetMode and by the enum overload of
    /// SwitchToMode, but not by the int overload.
    /// </summary>
    public static BarrackWindow.WindowMode CurrentMode;

    public RectTransform ActiveTransform;

    /// <summary>
    /// The unit type currently listed, 1 to 4. The int SwitchToMode uses the same number to index
    /// NavButtons.
    /// </summary>
    int SelectedType = 1;
    /// <summary>
    /// ID of the highlighted card, 0 when none; a second click on this ID starts an upgrade.
    /// </summary>
    int CurrentActiveCard;
    int CurrentID = 1;

    public ScrollRect scroll;

    /// <summary>
    /// The card whose upgrade was requested last. It is null when the request came from SelectCard,
    /// so ServerUpdate then skips the spin, tutorial step and sound.
    /// </summary>
    AcademiaCard currentAcademiaCard;

    [SerializeField]
    private SoundData soundData;

    [SerializeField]
    private SoundData upgradeSound;

    public static void SetMode(BarrackWindow.WindowMode mode)
    {
        CurrentMode = mode;
    }

    #region ListCards

    /// <summary>
    /// Fixed pool of cards reused for every unit type; its size caps how many units one tab can
    /// show.
    /// </summary>
    public List<AcademiaCard> UpgradeCardList = new List<AcademiaCard>();

    #endregion

    #region Unity Calbacks

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Fills the cards with the default type 1 on start; OnEnable also refreshes them each time
        // the window opens.
        UpdateCards(SelectedType);

        ServerController.OnUnitUpgrade += ServerUpdate;
    }

    private void ServerUpdate()
    {
        if (currentAcademiaCard != null)
        {
            currentAcademiaCard.PlaySpinAnim();
            AdditionalTutor.Instance.Get.TutorailStep("UPGRADE",
                    0,
                    AdditionalTutor.CHECK_TYPE.END);
            UISound.PlaySoundData(upgradeSound);
        }
    }

    private void OnEnable()
    {
        // Resolves to the int overload, which highlights the first navigation button and lists
        // unit type 1.
        SwitchToMode(1);
        UpdateWindow();

        // During the additional tutorial the window jumps to the target unit's tab: target 17
        // opens Ipodrom, 9 opens Archery, and anything else opens Baracks.
        if (AdditionalTutor.Instance.Get.isStarted)
        {
            BarrackWindow.WindowMode mode;
            switch (AdditionalTutor.Instance.Get.UnitIDTarget)
            {
                case 17:
                    mode = BarrackWindow.WindowMode.Ipodrom;
                    break;
                case 9:
                    mode = BarrackWindow.WindowMode.Archery;
                    break;
                default:
                    mode = BarrackWindow.WindowMode.Baracks;
                    break;
            }
            SwitchToMode(mode);
        }
    }

    public void SelectFirst()
    {
        // Throws if the pool is empty; otherwise it clicks the first card as if the player had
        // pressed it.
        AcademiaCard card = UpgradeCardList[0];
        card.PressCard();
    }

    void LoadCards()
    {
        
    }
    #endregion

    #region Interface Callbacks
    void UpdateCards(int unit_type)
    {
        var bc = BalanceController.Instance;
        Dictionary<int, UnitInfo> list = bc.UnitsList;
        // With no cards in the pool there is nothing to fill.
        if (UpgradeCardList.Count <= 0)
        {
            return;
        }

        int objIndex = 0;

        // Matching units take pool slots in the dictionary's enumeration order. Each card gets its
        // data, then redraws, then rechecks availability; this order matters because
        // CheckAvaliable reads the ID that SetUnitType stores.
        foreach (KeyValuePair<int, UnitInfo> unit in list)
        {
            if (unit.Value.unitType == unit_type)
            {
                UpgradeCardList[objIndex].gameObject.SetActive(true);
                UnitInfo info = unit.Value;
                UpgradeCardList[objIndex].SetUnitType(unit_type, info.ID, info.level);
                UpgradeCardList[objIndex].UpdateInfo();
                UpgradeCardList[objIndex].CheckAvaliable();
                objIndex++;
            }
        }

        // Cards past the last matching unit are hidden; for example, 8 cards and 5 units of the
        // type leave slots 5 to 7 hidden.
        for (int i = objIndex; i < UpgradeCardList.Count; i++)
        {
            UpgradeCardList[i].gameObject.SetActive(false);
        }
    }

    void UpdateProfileInfo()
    {

    }

    public void UpdateWindow()
    {
        UpdateCards(SelectedType);
    }

    public void PressNavigation(int number)
    {
        // Any tab press reports step 2 of the unit-upgrade tutorial with a cancel check before
        // switching.
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT,
                2,
                AdditionalTutor.CHECK_TYPE.CANCEL);
           SwitchToMode(number);
    }


    public void SwitchToMode(BarrackWindow.WindowMode mode)
    {
        CurrentMode = mode;

        // The selection highlight is hidden on every mode change, while CurrentActiveCard keeps
        // its value.
        ActiveTransform.gameObject.SetActive(false);

        // Each mode picks the other three modes for the navigation buttons and the unit type to
        // list: Baracks 1, Archery 2, Ipodrom 3, Artilery 4.
        if (mode == BarrackWindow.WindowMode.Baracks)
        {
            Button1Mode = BarrackWindow.WindowMode.Archery;
            Button2Mode = BarrackWindow.WindowMode.Ipodrom;
            Button3Mode = BarrackWindow.WindowMode.Artilery;

            SelectedType = 1;
        }

        else if (mode == BarrackWindow.WindowMode.Archery)
        {
            Button1Mode = BarrackWindow.WindowMode.Baracks;
            Button2Mode = BarrackWindow.WindowMode.Ipodrom;
            Button3Mode = BarrackWindow.WindowMode.Artilery;

            SelectedType = 2;
        }
        else if (mode == BarrackWindow.WindowMode.Ipodrom)
        {
            Button1Mode = BarrackWindow.WindowMode.Baracks;
            Button2Mode = BarrackWindow.WindowMode.Archery;
            Button3Mode = BarrackWindow.WindowMode.Artilery;

            SelectedType = 3;
        }
        else if (mode == BarrackWindow.WindowMode.Artilery)
        {
            Button1Mode = BarrackWindow.WindowMode.Baracks;
            Button2Mode = BarrackWindow.WindowMode.Archery;
            Button3Mode = BarrackWindow.WindowMode.Ipodrom;

            SelectedType = 4;
        }
        UpdateWindow();
        // The scroll returns to the start of the list after the cards are refilled.
        scroll.normalizedPosition = Vector2.zero;

        UISound.PlaySoundData(soundData);
    }

    public void SwitchToMode(int mode)
    {
        // The mode is 1-based: mode 2 highlights NavButtons[1] and lists unit type 2. A value
        // below 1 or above the button count throws.
        foreach (Image button in NavButtons)
        {
            button.sprite = Regular;
        }

        NavButtons[mode - 1].sprite = Highlighted;
        SelectedType = mode;

        UpdateWindow();
        scroll.normalizedPosition = Vector2.zero;

        UISound.PlaySoundData(soundData);
    }

    void UpdateInterface()
    {
        // Reads the ButtonNMode fields, so the labels reflect the most recent enum SwitchToMode
        // call.
        NavButton1.text = GetButtonName(Button1Mode);
        NavButton2.text = GetButtonName(Button2Mode);
        NavButton3.text = GetButtonName(Button3Mode);
    }

    public string GetButtonName(BarrackWindow.WindowMode mode)
    {
        if (mode == BarrackWindow.WindowMode.Archery)
        {
            return TextController.Instance.getText("Building7.Shooting_range");
        }

        if (mode == BarrackWindow.WindowMode.Artilery)
        {
            return TextController.Instance.getText("Building8.Gunsmith");
        }

        if (mode == BarrackWindow.WindowMode.Baracks)
        {
            return TextController.Instance.getText("Building2.Quarters");
        }

        if (mode == BarrackWindow.WindowMode.Ipodrom)
        {
            return TextController.Instance.getText("Building6.Stable");
        }
        // Any other mode yields an empty label.
        return string.Empty;
    }

    int getStartIndex(int type)
    {
        // Maps types 1 to 4 to 1, 9, 17 and 25. For example, type 3 returns startPoints[2] = 17;
        // any type outside 1 to 4 throws.
        int[] startPoints =
        {
        1,
        9,
        17,
        25
    };
        return startPoints[type - 1];
    }
    #endregion

    #region Interface Interaction
    public void SelectCard(int ID)
    {
        LogController.Log("Select Card:" + ID, LogController.LogType.Info);
        AcademiaCard card = GetCardObject(ID);
        // Clicking the already highlighted card starts an upgrade without a card reference.
        // Otherwise an available card is highlighted, and an unavailable one clears the highlight.
        if (CurrentActiveCard == ID)
            PressUpgrade(ID, null);
        else if (card.isAviable)
            SetCardAsActive(ID);
        else SetCardAsActive(0);
        CurrentID = ID;
    }

    public AcademiaCard GetCardObject(int ID)
    {
        foreach (AcademiaCard card in UpgradeCardList)
        {
            if (card.ID == ID)
                return card;
        }
        return null;
    }

    public void SetCardAsActive(int ID)
    {
        // An ID of 0 or below clears the highlight. For a positive ID the highlight moves to the
        // matching card's anchored position; if no card matches, CurrentActiveCard still changes
        // but the highlight is left as it was.
        if (ID > 0)
        {
            CurrentActiveCard = ID;
            foreach (AcademiaCard card in UpgradeCardList)
            {
                if (card.ID == ID)
                {
                    ActiveTransform.gameObject.SetActive(true);
                    ActiveTransform.anchoredPosition = card.GetComponent<RectTransform>().anchoredPosition;
                    break;
                }
            }
        }
        else
        {
            ActiveTransform.gameObject.SetActive(false);
            CurrentActiveCard = 0;
        }
    }

    public void ResetActiveCardState()
    {
    }
    #endregion

    #region Footer
    public void SelectBottomCard(int ID)
    {
        LogController.Log("Bottom Card:" + ID, LogController.LogType.Info);
    }

    public void PressUpgrade(int ID, AcademiaCard card)
    {
        // Checks run in order: unit opened, building exists, building level, then resources. The
        // first three only log on failure, and the resource outcome is left to HasEnoughRes.
        if (ID <= 0) return;
        bool enabled = BalanceController.Instance.IsUnitOpened(ID);
        if (enabled)
        {
            UnitInfo unit = BalanceController.Instance.GetUnitInfo(ID);
            UnitInfo.UnitLevelInfo unitLevelInfo = unit.GetUnitLevel(unit.level + 1);
            ConditionInfo unitUpgradeCondition = BalanceController.Instance.getConditionInfo(unitLevelInfo.upgrade_condition_id);
            CapitalBuilding capitalBuilding =
                CapitalController.Instance.GetBuilding(unitUpgradeCondition.CapitalBuildingID);
            if (capitalBuilding != null)
            {
                if (capitalBuilding.Level >= unitUpgradeCondition.CapitalBuildingLevel)
                {
                    if (Interface.Instance.HasEnoughRes(unitUpgradeCondition))
                    {
                        LogController.Log("Start Upgrade", LogController.LogType.Info);
                        // Stored before the request so that ServerUpdate can animate this card
                        // when the server reports the upgrade.
                        currentAcademiaCard = card;
                        ServerController.Instance.LevelUpUnit(ID);
                    }
                }
                else
                {
                    LogController.Log("You need upgrade " + capitalBuilding.BuildingID + " building to level" + unitUpgradeCondition.CapitalBuildingLevel, LogController.LogType.Info);
                }
            }
            else
            {
                LogController.Log("Need to build building: " + unitUpgradeCondition.CapitalBuildingID, LogController.LogType.Info);
            }
        }
        else
        {
            LogController.Log("Unit isn't available", LogController.LogType.Info);
        }

    }
    #endregion

    /// <summary>
    /// Close and Back both just ask Interface to close the academy window.
    /// </summary>
    public void Close()
    {
        Interface.Instance.CloseAcademiaWindow();
    }

    public void Back()
    {
        Interface.Instance.CloseAcademiaWindow();
    }

}
