/*
 * Central UI controller for the client scene. A singleton Instance is set in Awake, and Start then
 * shows the world map. ChangeCurrentMap switches between the world map and the capital by toggling
 * paired maps, cameras and skies. Full windows open and close through EnableWindow and
 * DisableWindow, which record open windows by instance ID in WindowList and WindowDictionary. The
 * same pair keeps MainPanel mode, the stock and rush buttons, the back button and the static
 * isSomeWindowActive flag in step. Message popups use a lighter pair that shares the list but
 * leaves other windows and the panel mode alone. Also provides tap feedback, resource checks, coin
 * effects and formatting helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Interface : MonoBehaviour
{
    /// <summary>
    /// These inspector values are overwritten with 1 in Start, so after Start they hold 1 rather
    /// than a pixel size.
    /// </summary>
    public float UIWidth = 800f;
    public float UIHeight = 480f;    

    /// <summary>
    /// Awake assigns this only while it is still null, so a second Interface leaves it pointing at
    /// the first one. Static members such as IsColliderCanBePressed dereference it, so they need
    /// that Awake to have run.
    /// </summary>
    public static Interface Instance;

    /// <summary>
    /// Entries are matched by WarningWindow.Code. ShowMessageWindow and CloseMessageWindow act on
    /// every entry with the code, while GetMessageWindow returns only the first match.
    /// </summary>
    public List<WarningWindow> MessageWindows;

    public GameObject WorldMap;
    public GameObject CapitalMapObj;
    public GameObject BarrackWindowObject;
    public GameObject TownhallWindow;
    public GameObject AcademiaWindow;
    public GameObject AlchemistWindow;
    public GameObject EmbassyWindow;
    public GameObject TreasuryWindow;
    public GameObject QuestWindow;
    public GameObject BuildCity;
    public GameObject BattleWindow;
    public GameObject LeagueJoinWindow;
    public GameObject LeagueRewardWindow;
    public GameObject AllLeaguesWindow;
    public GameObject LocationWindow;
    public GameObject RatingWindow;
    public GameObject ResourceMessage;
    public GameObject ArmyPointsMessage;
    public GameObject LeagueAnnonceWindow;
    public GameObject LeagueListWindow;
    public GameObject RatingListWindow;
    public GameObject VictoryWindow;
    public GameObject BattleStatisticsWindow;
    public GameObject LoseWindow;
    public GameObject ClanWindow;
    public GameObject ClanListWindow;
    public GameObject ClanWarMain;
    public GameObject PremiumShopWindow;
    public GameObject CityCaptureWindow;
    public GameObject CapitalBuildWindow;
    public GameObject ArmyWindow;
    public GameObject SettingWindow;
    public GameObject ClanEditWindow;
    public GameObject HouseWindow;
    public GameObject LoadingPanel;
    public GameObject LevelWindow;
    public GameObject ClanWarList;
    public GameObject SupportWindow;
    public GameObject ProfileWindow;
    public GameObject WarOffice;
    public GameObject StockWindow;

    /**
     * Used for better collider presses performance
     */
    public static bool isSomeWindowActive = false;

    /// <summary>
    /// Instance IDs of open windows, message windows and the chat panel. ShowChat and EnableWindow
    /// add without checking for an existing entry, so an ID can appear twice. Each removal path
    /// removes only one occurrence.
    /// </summary>
    List<int> WindowList = new List<int>();
    /// <summary>
    /// Maps an ID back to its GameObject so CloseAllWindows can deactivate windows it knows only by
    /// ID. Entries are added once and never removed. The chat panel is never added here.
    /// </summary>
    Dictionary<int, GameObject> WindowDictionary = new Dictionary<int, GameObject>();

    /// <summary>
    /// Starts at 0.55 and is set to 1 in Start, so code reading it after Start sees 1.
    /// </summary>
    public static float ScaleFactor = 0.55f;

    /// <summary>
    /// Taken from the same GameObject in Awake. Its LastWindow and LastMessageWindow are set to the
    /// most recently enabled window and cleared by the disable methods.
    /// </summary>
    private BackButtonController backButton;

    void Awake()
    {
        backButton = GetComponent<BackButtonController>();
        // Computed only once, here. For example, 1920x1080 gives 1.777…. Later resolution or
        // orientation changes are not reflected.
        ScreenRatio = (float)Screen.width / (float)Screen.height;

        if (Instance == null)
        {
            Instance = this;
            // Only the instance that becomes the singleton shows the loading panel. It stays
            // visible until LoadingPanelState(false) is called.
            LoadingPanelState(true);
        }
    }

    /// <summary>
    /// Resets the scale fields and starts in world-map mode. ToWorldMap uses MainPanel.Instance and
    /// AdditionalTutor.Instance, so those must exist by Start.
    /// </summary>
    void Start()
    {
        UIWidth = 1;
        UIHeight = 1;
        ScaleFactor = 1f;

        ToWorldMap();
    }

    public void OnPurchaseSuccess()
    {
        // An id of 0 hides the stock button and closes the stock window. DisableWindow re-shows
        // the button only for a non-zero id, so the button stays hidden here.
        if (StockController.userStock.id == 0)
        {
            StockButton.SetActive(false);
            this.StockWindowState(false);
            this.buttonsActiveAlign.UpdatePos();
        }
    }

    public void ToBattleOk()
    {
        MainController.Instance.ToTestBattle();
    }

    /// <summary>
    /// Shows the fire objects and swaps every capital building renderer to the burned material.
    /// SetCityNormal reverses both steps.
    /// </summary>
    public void SetCityBurned()
    {
        FireHolder.SetActive(true);
        foreach(KeyValuePair<string, CapitalBuildingObject> obj in CapitalController.Instance.capitalBuildingObjects)
        {
            obj.Value.ThisRenderer.material = BurnedHouseMaterial;
        }
    }

    public void SetCityNormal()
    {
        FireHolder.SetActive(false);
        foreach (KeyValuePair<string, CapitalBuildingObject> obj in CapitalController.Instance.capitalBuildingObjects)
        {
            obj.Value.ThisRenderer.material = RegularHouseMaterial;
        }
    }

    /// <summary>
    /// The flag is cleared first, so each building's ResetBuildingReady and CheckLevel calls run
    /// with FirstTutorial already false.
    /// </summary>
    public void FinishFirstTutorial()
    {
        TutorialEngine.Instance.FirstTutorial = false;
        foreach (KeyValuePair<string, CapitalBuildingObject> obj in CapitalController.Instance.capitalBuildingObjects)
        {
            obj.Value.ResetBuildingReady();
            obj.Value.CheckLevel();
        }
    }

    public void PressWorldMap()
    {
        // Windows are closed before the map switch, so no window from the capital stays open over
        // the world map.
        CloseAllWindows();
        ToWorldMap();
    }

    public void ServerLoading(bool isStart)
    {
        if (isStart)
        {
            loadingCircle.StartLoading();
        }
        else
        {
            loadingCircle.StopLoading();
        }
    }

    public GameObject GetCapitalCamera()
    {
        return CapitalCamera;
    }

    public GameObject GetGlobalCamera()
    {
        return GlobalCamera;
    }

    public GameObject GetUICamera()
    {
        return UICamera;
    }

    /// <summary>
    /// Shared by the touch and mouse paths below. A release counts as a tap only if it comes within
    /// 0.2 s of the press.
    /// </summary>
    float ButtonStartPressTime;

    /// <summary>
    /// Only the first touch is read. For a press at 3.00 s and release at 3.15 s, the gap of 0.15 s
    /// is within the limit, so the indicator plays. A release at 3.25 s gives 0.25 s, and the
    /// method returns at once, which also skips the mouse block for that frame.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                ButtonStartPressTime = Time.time;
            }
            if (touch.phase == TouchPhase.Ended)
            {
                if (Time.time - ButtonStartPressTime > 0.2f)
                {
                    return;
                }
                TapIndicator.Play("Fade", 0, 0f);
                // The screen point gets z = 10 + 10 = 20, so the indicator is placed 20 units in
                // front of the main camera. The mouse path below uses 10.
                float e = 10f;
                Vector3 v = new Vector3(touch.position.x, touch.position.y, e);
                v.z += 10;
                TapIndicator.transform.position = Camera.main.ScreenToWorldPoint(v);
            }
        }

        //Mouse events for Unity Editor

        if (Input.GetMouseButtonDown(0))
        {
            ButtonStartPressTime = Time.time;
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (Time.time - ButtonStartPressTime > 0.2f)
            {
                return;
            }

            // The mouse path only moves the indicator and does not replay its "Fade" animation.
            Vector3 v = (Vector3)Input.mousePosition;
            v.z += 10;
            TapIndicator.transform.position = Camera.main.ScreenToWorldPoint(v);
        }
    }

    public static float ScreenRatio;

    /// <summary>
    /// True only for windows registered through EnableWindow, EnableMessageWindow or ShowChat.
    /// Objects toggled directly with SetActive, such as helpWindow or SupportWindow, always report
    /// false.
    /// </summary>
    public bool IsWindowActive(GameObject window)
    {
        return WindowList.Contains(window.GetInstanceID());
    }

    public void OpenChat()
    {
        GoTweenConfig config = new GoTweenConfig();
        config.anchoredPosition(new Vector2(100, 0), false);
        GoTween tween = new GoTween(new RectTransform(), 1f, config);
    }

    public GameObject ChatWindowPanel;

    /// <summary>
    /// Chat visibility is tracked only in WindowList, and IsColliderCanBePressed reads it from
    /// there. CloseAllWindows clears this ID from the list without deactivating the chat panel,
    /// because the panel is not in WindowDictionary.
    /// </summary>
    public void ShowChat()
    {
        WindowList.Add(ChatWindowPanel.GetInstanceID());
    }

    public void HideChat()
    {
        if (WindowList.Contains(ChatWindowPanel.GetInstanceID()))
        {
            WindowList.Remove(ChatWindowPanel.GetInstanceID());
        }
    }

    public void LoadingPanelState(bool isActive)
    {
        LoadingPanel.SetActive(isActive);
    }

    /// <summary>
    /// Closes capital building buttons only when a CapitalMap exists, switches maps, puts MainPanel
    /// in global mode and cancels four AdditionalTutor steps with CHECK_TYPE.CANCEL.
    /// </summary>
    public void ToWorldMap()
    {
        if (CapitalMap.Instance != null)
            CapitalMap.Instance.CloseBuildingButtons();

        ChangeCurrentMap(false);

        MainPanel.Instance.SetGlobalMode();

        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_CAPITAL, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, AdditionalTutor.CHECK_TYPE.CANCEL);
    }

    public void ToCapitalMap()
    {
        // Server tax is calculated before the capital is shown.
        ServerController.Instance.CalculateServerTax();

        ChangeCurrentMap(true);

        MainPanel.Instance.SetCapitalMode();

        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.CAPTURE, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, AdditionalTutor.CHECK_TYPE.CANCEL);
    }

    /// <summary>
    /// Every pair is set to opposite states, so the world and capital versions of the map, camera,
    /// sky camera and sky are never active together. The static is_global_map mirrors the choice.
    /// </summary>
    void ChangeCurrentMap(bool isCapital)
    {
        WorldMap.SetActive(!isCapital);
        CapitalMapObj.SetActive(isCapital);
        CapitalCamera.SetActive(isCapital);
        GlobalCamera.SetActive(!isCapital);
        is_global_map = !isCapital;
        skyCameraCapital.gameObject.SetActive(isCapital);
        skyCameraGlobal.gameObject.SetActive(!isCapital);
        skyCapital.SetActive(isCapital);
        skyGlobal.SetActive(!isCapital);
    }

    /// <summary>
    /// The threshold is 1.61. A 16:9 screen (1.778) is wide, while 16:10 (1.6) and 4:3 (1.333) are
    /// not. The ratio is returned through the out parameter either way.
    /// </summary>
    public static bool IsWideScreen(out float ratio)
    {
        ratio = ScreenRatio;
        return ScreenRatio > 1.61f;
    }

    /// <summary>
    /// Open and close methods forward to EnableWindow or DisableWindow. The second argument is the
    /// localization key for the MainPanel title.
    /// </summary>
    public void OpenBarackWindow()
    {
        EnableWindow(BarrackWindowObject, String.Empty);
    }

    public void CloseBarackWindow()
    {
        DisableWindow(BarrackWindowObject);
    }

    public void OpenEmbassyWindow()
    {
        EnableWindow(EmbassyWindow, "Label_Orders");
    }

    public void CloseEmbassyWindow()
    {
        DisableWindow(EmbassyWindow);
    }

    public void OpenTreasuryWindow()
    {
        EnableWindow(TreasuryWindow, "Building13.Treasury");
    }

    public void CloseTreasuryWindow()
    {
        DisableWindow(TreasuryWindow);
    }

    public void OpenAcademiaWindow()
    {
        EnableWindow(AcademiaWindow, "Building9.Academy");
    }

    public void CloseAcademiaWindow()
    {
        // Cancels step 3 of the UPGRADE_UNIT hint before the window goes away.
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 3, AdditionalTutor.CHECK_TYPE.CANCEL);

        DisableWindow(AcademiaWindow);
    }

    /// <summary>
    /// The four barrack openers share one window and differ only in the static mode set before
    /// EnableWindow activates it.
    /// </summary>
    public void OpenSwordersWindow()
    {
        BarrackWindow.SetMode(BarrackWindow.WindowMode.Baracks);
        OpenBarackWindow();
    }

    public void OpenArtilleryWindow()
    {
        BarrackWindow.SetMode(BarrackWindow.WindowMode.Artilery);
        OpenBarackWindow();
    }

    public void OpenArcheryWindow()
    {
        BarrackWindow.SetMode(BarrackWindow.WindowMode.Archery);
        OpenBarackWindow();
    }

    public void OpenIpodromWindow()
    {
        BarrackWindow.SetMode(BarrackWindow.WindowMode.Ipodrom);
        OpenBarackWindow();
    }

    public void OpenQuestWindow()
    {
        EnableWindow(QuestWindow, "Label_Quests");
    }
    
    public void OpenTopRating()
    {
        EnableWindow(RatingWindow, "Label_Rating");
    }

    public void CloseTopRating()
    {
        DisableWindow(RatingWindow);
    }

    public void CloseQuestWindow()
    {
        DisableWindow(QuestWindow);
    }

    public void OpenBuildCityWindow()
    {
        EnableWindow(BuildCity, String.Empty);
    }

    public void CloseBuildCityWindow()
    {
        // Cancels step 2 of the BUILD_IN hint before closing.
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
        DisableWindow(BuildCity);
    }

    public void OpenAlchemistWindow()
    {
        EnableWindow(AlchemistWindow, "Building11.Alchemist");
    }

    public void CloseAlchemistWindow()
    {
        DisableWindow(AlchemistWindow);
    }

    public void OpenTownHallWindow()
    {
        EnableWindow(TownhallWindow, "Building1.City_hall");
    }

    public void CloseTownHallWindow()
    {
        DisableWindow(TownhallWindow);
    }

    public void OpenLocationWindow()
    {
        EnableWindow(LocationWindow, string.Empty);
    }

    public void CloseLocationWindow()
    {
        DisableWindow(LocationWindow);
    }

    public void OpenBattleWindow()
    {
        EnableWindow(BattleWindow, string.Empty);
    }

    public void CloseBattleWindow()
    {
        DisableWindow(BattleWindow);
    }

    public void OpenLeagueJoin()
    {
        EnableWindow(LeagueJoinWindow, string.Empty);
    }

    public void CloseLeagueJoin()
    {
        DisableWindow(LeagueJoinWindow);
    }

    /// <summary>
    /// Closing through DisableWindow brings the stock button back when StockController.userStock.id
    /// is non-zero.
    /// </summary>
    public void StockWindowState(bool isOpen)
    {
        if (isOpen)
            EnableWindow(StockWindow, "Label_Stock");
        else
            DisableWindow(StockWindow);
    }

    public void OpenLeagueRewardWindow()
    {
        EnableWindow(LeagueRewardWindow, "League_Reward");
    }

    public void CloseLeagueRewardWindow()
    {
        DisableWindow(LeagueRewardWindow);
    }

    public void OpenLeagueAnnounce()
    {
        EnableWindow(LeagueAnnonceWindow, "League_Reward");
    }

    public void CloseLeagueAnnounce()
    {
        DisableWindow(LeagueAnnonceWindow);
    }

    public void OpenLeagueWindow()
    {
        EnableWindow(LeagueListWindow, string.Empty);
    }

    public void CloseLeagueWindow()
    {
        DisableWindow(LeagueListWindow);
    }

    public void OpenRatingWindow()
    {
        EnableWindow(RatingListWindow, "Label_Rating");
    }

    public void CloseRatingWindow()
    {
        DisableWindow(RatingListWindow);
    }

    public void OpenArmyWindow()
    {
        EnableWindow(ArmyWindow, "Label_Army");
    }

    public void CloseArmyWindow()
    {
        DisableWindow(ArmyWindow);
    }

    /// <summary>
    /// GetComponent&lt;ClanWindow&gt; resolves the component type, not the field of the same name.
    /// The window is enabled before OpenMyClan runs on it.
    /// </summary>
    public void OpenMyClan()
    {
        EnableWindow(ClanWindow, string.Empty);
        ClanWindow.GetComponent<ClanWindow>().OpenMyClan();
    }

    public void OpenClanWindow()
    {
        EnableWindow(ClanWindow, string.Empty);
    }

    public void OpenClanProfileWindow()
    {
        EnableWindow(this.ClanWindow, string.Empty);
        ClanWindow.GetComponent<ClanWindow>().OpenClan();
    }

    public void CloseClanWindow()
    {
        DisableWindow(ClanWindow);
    }

    public void OpenClanListWindow()
    {
        EnableWindow(ClanListWindow, string.Empty);
    }

    public void CloseClanListWindow()
    {
        DisableWindow(ClanListWindow);
    }

    /// <summary>
    /// Runs one tutorial branch when the last city ID is 1 and tutorial 320 is not in OnlineBuffer.
    /// That branch clears InBattle, sets step 160 and advances. In every other case the tutorial
    /// engine is deactivated.
    /// </summary>
    public void OpenVictoryWindow()
    {
        EnableWindow(VictoryWindow, "Battle_Report");
        if (MainController.LastCityID == 1 && !OnlineBuffer.Instance.MyTutorials.ContainsKey(320))
        {
            MainController.InBattle = false;
            TutorialEngine.Instance.CurrentStepID = 160;
            TutorialEngine.Instance.TryNextStep();
        }
        else
        {
            TutorialEngine.Instance.Deactivate();
        }
    }

    /// <summary>
    /// Passes IgnoreLevelUP as true so a pending level-up or storyline does not start here.
    /// CloseBattleStatisticsWindow handles the pending level window later.
    /// </summary>
    public void OpenBattleStatisticsWindow()
    {
        CloseVictoryWindow(true);
        CloseLoseWindow();
        EnableWindow(BattleStatisticsWindow, "Label_BattleReport");
    }

    public void CloseBattleStatisticsWindow()
    {
        DisableWindow(BattleStatisticsWindow);
        if (OnlineBuffer.Instance.WaitForLevel)
        {
            OpenLevelWindow();
            OnlineBuffer.Instance.WaitForLevel = false;
        }        
    }

    /// <summary>
    /// Level-up takes priority. When WaitForLevel is set, the level window opens and the flag is
    /// cleared. A waiting storyline is then started by CloseLevelWindow, so the chain runs victory,
    /// then level, then storyline.
    /// </summary>
    public void CloseVictoryWindow(bool IgnoreLevelUP)
    {
        DisableWindow(VictoryWindow);
        if (!IgnoreLevelUP)
        {
            if (OnlineBuffer.Instance.WaitForLevel)
            {
                OpenLevelWindow();
                OnlineBuffer.Instance.WaitForLevel = false;
            }
            else if (Player.isStorylineWait)
            {
                ServerController.Instance.StartStoryline();
            }
        }
    }

    /// <summary>
    /// Disables VictoryWindow and may open the level window. Unlike CloseVictoryWindow(false), it
    /// never starts the storyline.
    /// </summary>
    public void CloseBattleStatistics()
    {
        DisableWindow(VictoryWindow);
        if (OnlineBuffer.Instance.WaitForLevel)
        {
            OpenLevelWindow();
            OnlineBuffer.Instance.WaitForLevel = false;
        }
    }

    public void CloseLevelWindow()
    {
        DisableWindow(LevelWindow);
        if (Player.isStorylineWait)
        {
            ServerController.Instance.StartStoryline();
        }
    }

    public void OpenLevelWindow()
    {
        EnableWindow(LevelWindow, "New_Level");
    }

    public void OpenLoseWindow()
    {
        EnableWindow(LoseWindow, "Battle_Report");
    }

    public void CloseLoseWindow()
    {
        DisableWindow(LoseWindow);
    }

    public void OpenPremiumShop()
    {
        OpenShopWithTab(0);
    }

    /// <summary>
    /// The tab is switched before EnableWindow so the window appears on the requested tab.
    /// OpenPremiumShop uses tab 0.
    /// </summary>
    public void OpenShopWithTab(int tab)
    {
        PremiumShopWindow.GetComponent<PremiumShop>().SwitchTab(tab);
        EnableWindow(PremiumShopWindow, "Label_Shop");
    }

    public void ClosePremiumShop()
    {
        DisableWindow(PremiumShopWindow);
    }

    public void OpenCityCapture()
    {
        EnableWindow(CityCaptureWindow, "Label_CityCapture");
    }

    public void CloseCityCapture()
    {
        DisableWindow(CityCaptureWindow);

        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.CAPTURE, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
    }

    public void OpenCapitalBuild()
    {
        EnableWindow(CapitalBuildWindow, string.Empty);
    }

    public void CloseCapitalBuild()
    {
        DisableWindow(CapitalBuildWindow);
    }
    
    public void OpenSettingWindow()
    {
        EnableWindow(SettingWindow, "Label_Settings");
    }

    public void CloseSettingWindow()
    {
        DisableWindow(SettingWindow);
    }

    /// <summary>
    /// Without a defence army, logs a warning and shows message window code 8. Otherwise: not
    /// joined opens the join window; TournamentState below 3 opens the league list. At 3 or above,
    /// an uncollected reward opens the reward window, and anything else opens the join window
    /// again.
    /// </summary>
    public void PressLeagueButton()
    {
        if (LeagueController.Instance.HasDefenceArmy())
        {
            if (!LeagueController.Instance.isJoined())
                OpenLeagueJoin();
            else
            {
                if (LeagueController.TournamentState < 3)
                    OpenLeagueWindow();
                else
                {
                    if (!LeagueController.RewardCollected)
                        OpenLeagueRewardWindow();
                    else
                        OpenLeagueJoin();
                }
            }
        }else
        {
            LogController.Log("You have no defence army", LogController.LogType.Warning);
            Instance.ShowMessageWindow(8, TextController.Instance.getText("Message_NoDefence", false));
        }
    }

    /// <summary>
    /// Resets shared state whether or not other IDs remain in WindowList. The panel returns to
    /// Normal, isSomeWindowActive becomes false and LastWindow is cleared. The stock button returns
    /// for a non-zero stock id, the rush button and raid lock are rechecked, the close sound plays
    /// and the buttons are realigned.
    /// </summary>
    public void DisableWindow(GameObject window)
    {
        int Id = window.GetInstanceID();

        window.SetActive(false);

        if (WindowList.Contains(Id)) WindowList.Remove(Id);
        
        MainPanel.Instance.SetPanelMode(MainPanel.PanelMode.Normal);

        if (StockController.userStock.id != 0)
        {
            StockButton.SetActive(true);
        }

        RushController.CheckButton(true);
        LockController.CheckLockedByID(LockController.LockObject.LockObjectType.Raid);
        backButton.LastWindow = null;
        isSomeWindowActive = false;
        SoundStorageMain.PlaySoundAction.Invoke(SoundStorageMain.StorageSound.WindowClose);
        this.buttonsActiveAlign.UpdatePos();
    }

    /// <summary>
    /// Only IDs found in WindowDictionary are deactivated, which includes message windows. The list
    /// is cleared after the loop. Unlike DisableWindow, this plays no sound and leaves the stock
    /// and rush buttons alone.
    /// </summary>
    public void CloseAllWindows()
    {
        foreach(int t in WindowList)
        {
            if (WindowDictionary.ContainsKey(t))
                WindowDictionary[t].SetActive(false);
        }

        WindowList.Clear();

        MainPanel.Instance.SetPanelMode(MainPanel.PanelMode.Normal);
        isSomeWindowActive = false;

        backButton.LastMessageWindow = null;
        backButton.LastWindow = null;
    }

    public void OpenClanEditWindow()
    {
        EnableWindow(ClanEditWindow, "Label_Clan");
    }

    public void CloseClanEditWindow()
    {
        DisableWindow(ClanEditWindow);
    }

    public void OpenClanWarMain()
    {
        EnableWindow(ClanWarMain, "Label_ClanWar");
    }

    public void CloseClanWarMain()
    {
        DisableWindow(ClanWarMain);
    }

    /// <summary>
    /// Shown as a message popup, so any open window stays underneath. HasEnoughRes fills it through
    /// GetResourceMessage before calling this.
    /// </summary>
    public void ShowNeedResources()
    {
        EnableMessageWindow(ResourceMessage);
    }

    public void CloseResourceWindow()
    {
        DisableMessageWindow(ResourceMessage);
    }

    public void ShowNeedArmyPoints(int Avaliable, int Required)
    {
        // The points are set before the popup animates in.
        ArmyLimitWindow window = ArmyPointsMessage.GetComponent<ArmyLimitWindow>();

        window.SetPoints(Avaliable, Required);
        
        EnableMessageWindow(ArmyPointsMessage);
    }

    public void CloseNeedArmyPoints()
    {
        DisableMessageWindow(ArmyPointsMessage);
    }

    public void OpenHouseWindow()
    {
        EnableWindow(HouseWindow, string.Empty);
    }

    public void CloseHouseWindow()
    {
        DisableWindow(HouseWindow);
    }

    /// <summary>
    /// Toggled directly, so the window is not in WindowList and is invisible to IsWindowActive,
    /// CloseAllWindows and the back button.
    /// </summary>
    public void SupportWindowState()
    {
        SupportWindow.SetActive(!SupportWindow.activeSelf);
    }

    public void PressClanWar()
    {
        // A ClanID above 0 opens the war list. Otherwise the text goes into message window code 1,
        // which must exist because GetMessageWindow returns null when none matches.
        if (ClanController.Instance.ClanID > 0)
        {
            OpenClanWarList();
        }
        else
        {
            WarningWindow window = GetMessageWindow(1);
            window.SetText(TextController.Instance.getText("message_no_clan", false));
            window.ResetSize();
            ShowMessageWindow(window);
        }
    }

    public void OpenClanWarList()
    {
        EnableWindow(ClanWarList, "Label_Statistics");
    }

    public void CloseClanWarList()
    {
        DisableWindow(ClanWarList);
    }

    public void CloseMessageWindow(int code)
    {
        foreach (WarningWindow window in MessageWindows)
        {
            if(window.Code == code)
            {
                DisableMessageWindow(window.gameObject);
            }
        }
    }

    /// <summary>
    /// A null or empty message keeps each window's current text. Every window with the code is
    /// shown, and no match shows nothing.
    /// </summary>
    public void ShowMessageWindow(int code, string message)
    {
        foreach (WarningWindow window in MessageWindows)
        {
            if (window.Code == code)
            {
                if (message != null && message.Length > 0)
                {
                    window.ResetSize();
                    window.SetText(message);
                }

                EnableMessageWindow(window.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the first window with the code, or null.
    /// </summary>
    public WarningWindow GetMessageWindow(int code)
    {
        foreach (WarningWindow window in MessageWindows)
        {
            if(window.Code == code)
            {
                return window;
            }
        }
        return null;
    }

    public void ShowMessageWindow(WarningWindow window)
    {
        EnableMessageWindow(window.gameObject);
    }

    public NeedResourceWindow GetResourceMessage()
    {
        return ResourceMessage.GetComponent<NeedResourceWindow>();
    }

    public void CloseLeagueAll()
    {
        DisableWindow(AllLeaguesWindow);
    }

    public void OpenLeagueAll()
    {
        EnableWindow(AllLeaguesWindow, "All_Leagues");
    }

    /// <summary>
    /// ProfileMode is set before the window activates. OpenOtherProfileWindow also closes the chat
    /// first.
    /// </summary>
    public void OpenProfileWindow()
    {
        MainController.Instance.ProfileMode = MainController.ProfileType.MyProfile;
        EnableWindow(ProfileWindow, "Profile_Title");
    }

    public void OpenOtherProfileWindow()
    {
        MainController.Instance.ProfileMode = MainController.ProfileType.OtherPlayer;
        ChatWindow.Instance.CloseChat();
        EnableWindow(ProfileWindow, "Profile_Title");
    }

    public void CloseProfileWindow()
    {
        DisableWindow(ProfileWindow);
    }

    /// <summary>
    /// Activated before SetText, and not tracked in WindowList. CloseHelp simply deactivates it.
    /// </summary>
    public void OpenHelp(string key)
    {
        helpWindow.SetActive(true);
        helpWindow.GetComponent<InfoWindow>().SetText(key);
    }

    public void OpenWarOffice()
    {
        EnableWindow(WarOffice, String.Empty);
    }

    public void CloseWarOffice()
    {
        DisableWindow(WarOffice);
    }

    /// <summary>
    /// Same open/close pattern as the other window methods. The serialized private windows below
    /// are assigned in the inspector.
    /// </summary>
    public void RushWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(RushWindow, "Label_Rush");
        }
        else
        {
            DisableWindow(RushWindow);
        }
    }

    [SerializeField]
    private GameObject RushOpponentWindow;

    public void RushOpponentWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(RushOpponentWindow, "Label_Opponent");
        }
        else
        {
            DisableWindow(RushOpponentWindow);
        }
    }

    [SerializeField]
    private GameObject RushHistoryWindow;

    public void RushHistoryWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(RushHistoryWindow, "Label_Rush_History");
        }
        else
        {
            DisableWindow(RushHistoryWindow);
        }
    }

    [SerializeField]
    private GameObject RushRatingWindow;

    public void RushRatingWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(RushRatingWindow, "Label_Rating");
        }
        else
        {
            DisableWindow(RushRatingWindow);
        }
    }

    [SerializeField]
    private GameObject rateUsMessage;

    public void RateUsWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(rateUsMessage, string.Empty);
        }
        else
        {
            DisableWindow(rateUsMessage);
        }
    }

    [SerializeField]
    private GameObject expeditionWindow;

    public void ExpeditionWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(expeditionWindow, "Label_Expedition");
        }
        else
        {
            DisableWindow(expeditionWindow);
        }
    }

    [SerializeField]
    private GameObject newExpeditionWindow;

    public void NewExpeditionWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(newExpeditionWindow, "Label_Expedition");
        }
        else
        {
            DisableWindow(newExpeditionWindow);
        }
    }

    [SerializeField]
    private GameObject buildersWindow;

    public void BuildersWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(buildersWindow, string.Empty);
        }
        else
        {
            DisableWindow(buildersWindow);
        }
    }

    [SerializeField]
    private GameObject chainChestsWindow;

    public void ChainWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(chainChestsWindow, "Label_Chain_Sale");
        }
        else
        {
            DisableWindow(chainChestsWindow);
        }
    }

    [SerializeField]
    private GameObject bonusChestsWindow;

    public void ChestBonusWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(bonusChestsWindow, "Label_Days_Sale");
        }
        else
        {
            DisableWindow(bonusChestsWindow);
        }
    }

    [SerializeField]
    private GameObject hospitalWindow;

    public void HospitalWindowState(bool isOpen)
    {
        if (isOpen)
        {
            EnableWindow(hospitalWindow, "Label_Hospital");
        }
        else
        {
            DisableWindow(hospitalWindow);
        }
    }

    public void CloseHelp()
    {
        helpWindow.SetActive(false);
    }

    /// <summary>
    /// UpdatePos is called after DisableWindow and OnPurchaseSuccess change button visibility.
    /// </summary>
    [SerializeField]
    private ButtonsActiveAlign buttonsActiveAlign;

    /// <summary>
    /// World colliders should react only when no tracked window is flagged, the chat panel is not
    /// in WindowList and the pointer is not over UI.
    /// </summary>
    public static bool IsColliderCanBePressed
    {
        get { return !(isSomeWindowActive || Instance.IsWindowActive(Instance.ChatWindowPanel) || Instance.IsUIPressed); }
    }

    /// <summary>
    /// Raycasts the UI under Input.mousePosition and drops hits on objects named ScrollMap,
    /// case-insensitively. The index steps back after RemoveAt so the shifted element is checked.
    /// For example, hits [Button, ScrollMap] leave [Button], giving true, while [ScrollMap] alone
    /// leaves [] and gives false.
    /// </summary>
    public bool IsUIPressed
    {
        get
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);

            if (raycastResults.Count > 0)
            {
                for (int i = 0; i < raycastResults.Count; i++)
                {
                    if (string.Compare(raycastResults[i].gameObject.name, "ScrollMap", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        raycastResults.RemoveAt(i);
                        i--;
                    }
                }
            }

            return raycastResults.Count > 0;
        }
    }

    /// <summary>
    /// Starts true to match the world map shown by Start, and is updated by ChangeCurrentMap.
    /// </summary>
    public static bool is_global_map = true;

    /// <summary>
    /// The title is set before anything else. CloseAllWindows then keeps one full window at a time
    /// and also closes open message popups.
    /// </summary>
    public void EnableWindow(GameObject window, string titleLocKey)
    {
        
        MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(titleLocKey, false);
        

        CloseAllWindows();

        SoundStorageMain.PlaySoundAction.Invoke(SoundStorageMain.StorageSound.WindowOpen);

        // Captures the current scale, tweens to 110% over 0.15 s and back over 0.15 s. With
        // localScale (1,1), it goes to (1.1,1.1,1), then (1,1,1), 0.3 s in total.
        Vector2 scale = window.transform.localScale;
        window.GetComponent<CanvasGroup>().alpha = 1;
        GoTweenChain chain = new GoTweenChain();
        GoTweenConfig config = new GoTweenConfig()
            .scale(new Vector3(scale.x * 1.1f, scale.y * 1.1f, 1), false);
        GoTweenConfig config2 = new GoTweenConfig().scale(new Vector3(scale.x, scale.y, 1), false);
        chain.append(Go.to(window.transform, 0.15f, config));
        chain.append(Go.to(window.transform, 0.15f, config2));
        chain.autoRemoveOnComplete = true;
        chain.play();

        // Go.from animates alpha from 0 back to the 1 set above, linearly over 0.3 s, alongside
        // the scale pop.
        GoTweenConfig config3 = new GoTweenConfig().floatProp("alpha", 0, false).setEaseType(GoEaseType.Linear);

        GoTween tween2 = Go.from(window.GetComponent<CanvasGroup>(), 0.3f, config3);

        window.SetActive(true);

        int Id = window.GetInstanceID();

        // Registered after activation. Unlike message windows, this also sets panel mode, hides
        // the capital buttons, stock and rush buttons, and sets the back-button target and
        // isSomeWindowActive.
        WindowList.Add(Id);
        if (!WindowDictionary.ContainsKey(Id)) WindowDictionary.Add(Id, window);

        MainPanel.Instance.SetPanelMode(MainPanel.PanelMode.WindowOpen);

        if (CapitalMap.Instance != null)
            CapitalMap.Instance.CloseButtons();
        StockButton.SetActive(false);
        RushController.CheckButton(false);
        backButton.LastWindow = window;
        isSomeWindowActive = true;
    }

    /// <summary>
    /// Checks gold, provision, crystals and orders in that order and stops at the first shortfall.
    /// The popup therefore reports only the first missing resource.
    /// </summary>
    public bool HasEnoughRes(ConditionInfo Condition)
    {
        if (!HasEnoughRes(Condition.Gold, ResourceType.Gold)) return false;
        if (!HasEnoughRes(Condition.Provision, ResourceType.Provision)) return false;
        if (!HasEnoughRes(Condition.DonateCurrency, ResourceType.Crystals)) return false;
        if (!HasEnoughRes(Condition.MagicDust, ResourceType.Orders)) return false;

        return true;
    }

    /// <summary>
    /// A type not in the switch leaves storageAmount at 0, so only a needAmount of 0 or less
    /// passes. For a shortfall, such as 500 gold needed with 320 held, it opens the resource popup
    /// showing 180 and returns false.
    /// </summary>
    public bool HasEnoughRes(int needAmount, ResourceType resType)
    {
        int storageAmount = 0;

        switch (resType)
        {
            case ResourceType.Gold:
                storageAmount = Player.Gold;
                break;

            case ResourceType.Provision:
                storageAmount = Player.Provision;
                break;

            case ResourceType.Crystals:
                storageAmount = Player.DonateCurrency;
                break;

            case ResourceType.Orders:
                storageAmount = Player.MagicDust;
                break;

            case ResourceType.QuestPoints:
                storageAmount = Player.QuestPoints;
                break;
        }

        if (storageAmount >= needAmount)
            return true;
        else
        {
            NeedResourceWindow message = GetResourceMessage();
            message.SetInfoResources(needAmount - storageAmount, resType, true);
            ShowNeedResources();
            return false;
        }
    }

    /// <summary>
    /// Negative input becomes 0. For 3725 s, total_minutes is 62 and hours is 1, so minutes is 2
    /// and seconds is 5, giving 01:02:05. Hours are not capped, and TimeSpan carries 24 or more
    /// hours into days.
    /// </summary>
    public static TimeSpan GetTimeSpan(int total_seconds)
    {
        if(total_seconds < 0)
        {
            total_seconds = 0;
        }
        int total_minutes = total_seconds / 60;
        int total_hours = total_minutes / 60;
        int minutes = total_minutes - total_hours * 60;
        int seconds = total_seconds - total_minutes * 60;

        return new TimeSpan(total_hours, minutes, seconds);
    }

    /// <summary>
    /// The count includes message windows and any chat entry.
    /// </summary>
    public int GetWindowsCount()
    {
        LogController.Log("WindowList count: " + WindowList.Count, LogController.LogType.Info);
        return WindowList.Count;
    }

    /// <summary>
    /// Only deactivates and unregisters. Panel mode, sound and isSomeWindowActive stay as they are,
    /// and LastMessageWindow is cleared whichever popup closed.
    /// </summary>
    public void DisableMessageWindow(GameObject window)
    {
        int Id = window.GetInstanceID();

        window.SetActive(false);

        if (WindowList.Contains(Id)) WindowList.Remove(Id);

        backButton.LastMessageWindow = null;
    }

    /// <summary>
    /// Same pop and fade as EnableWindow, but nothing else is closed, so the popup stacks over any
    /// open window. isSomeWindowActive is not set.
    /// </summary>
    public void EnableMessageWindow(GameObject window)
    {
        Vector2 scale = window.transform.localScale;
        window.GetComponent<CanvasGroup>().alpha = 1;
        GoTweenChain chain = new GoTweenChain();
        GoTweenConfig config = new GoTweenConfig()
            .scale(new Vector3(scale.x * 1.1f, scale.y * 1.1f, 1), false);
        GoTweenConfig config2 = new GoTweenConfig().scale(new Vector3(scale.x, scale.y, 1), false);
        chain.append(Go.to(window.transform, 0.15f, config));
        chain.append(Go.to(window.transform, 0.15f, config2));
        chain.autoRemoveOnComplete = true;
        chain.play();

        GoTweenConfig config3 = new GoTweenConfig().floatProp("alpha", 0, false).setEaseType(GoEaseType.Linear);

        GoTween tween2 = Go.from(window.GetComponent<CanvasGroup>(), 0.3f, config3);

        window.SetActive(true);

        int Id = window.GetInstanceID();

        WindowList.Add(Id);
        if (!WindowDictionary.ContainsKey(Id)) WindowDictionary.Add(Id, window);

        backButton.LastMessageWindow = window;
    }
    
    public void CreateGoldEffect(Vector3 initPos)
    {
        // The coin is parented to MainUICanvas and flies to CoinFinalTarget. CoinScale is invoked
        // by name after 0.8 s, so renaming that method silently stops the target animation and
        // sound.
        GameObject Coin = Instantiate(CoinEffectPrefab, initPos, Quaternion.identity, MainUICanvas);
        CollectEffect effect = Coin.GetComponent<CollectEffect>();
        effect.MoveTo(CoinFinalTarget.transform.position);
        Invoke("CoinScale", 0.8f);
    }

    /// <summary>
    /// Copies the source Image sprite onto the effect's coin. No CoinScale follows.
    /// </summary>
    public void CreateEffect(GameObject startObj, Transform target)
    {
        GameObject Coin = Instantiate(CoinEffectPrefab, startObj.transform.position, Quaternion.identity, MainUICanvas);
        CollectEffect effect = Coin.GetComponent<CollectEffect>();
        effect.Coin.GetComponent<Image>().sprite = startObj.GetComponent<Image>().sprite;
        effect.MoveTo(target.position);
    }

    public void CoinScale()
    {
        // CoinFinalTarget needs an Animator with a "Play" trigger.
        CoinFinalTarget.GetComponent<Animator>().SetTrigger("Play");
        SoundStorageMain.PlaySoundAction.Invoke(SoundStorageMain.StorageSound.Coin);
    }

    public void PressNextIsland()
    {
        MapController.Instance.NextIsland();
    }

    public void SetCapitalCameraPos(Vector3 pos)
    {
        CapitalCamera.transform.localPosition = pos;
    }

    public GameObject CapitalCamera;
    public GameObject UICamera;
    public GameObject GlobalCamera;

    public GameObject CoinFinalTarget;
    public GameObject ProdFinalTarget;

    public GameObject CoinEffectPrefab;
    public GameObject ProdEffectPrefab;

    public Canvas currentCanvas;
    public Transform MainUICanvas;

    /// <summary>
    /// Update replays its "Fade" state from the start on each touch tap.
    /// </summary>
    public Animator TapIndicator;

    public Material GreyMaterial;

    public Sprite CapitalAvaliable;
    public Sprite CapitalClosed;

    public GameObject skyCapital, skyGlobal;
    public SkyCamera skyCameraCapital, skyCameraGlobal;

    public LoadingStatus loadingCircle;

    public GameObject helpWindow;

    public GameObject CityIsRuined;
    public GameObject ToBattle;
    public Animator BlackFade;

    public GameObject FireHolder;

    public GameObject StockButton;
    public GameObject RushWindow;
    
    public Shader BurnedHouseShader;
    /// <summary>
    /// Applied to every capital building renderer by SetCityBurned and SetCityNormal.
    /// </summary>
    public Material BurnedHouseMaterial;
    public Material RegularHouseMaterial;

    public void MoveTransform(Transform Object, Vector3 Target, GoEaseType AnimType, float Duration)
    {
        Debug.Log("Tween target pos: " + Target);

        PositionTweenProperty prop = new PositionTweenProperty(Target, false, true);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(prop);
        config.setEaseType(AnimType);
        GoTween tween = new GoTween(Object, Duration, config);
        // Go.addTween registers the tween so it starts playing.
        Go.addTween(tween);
    }

    /// <summary>
    /// Puts a dot every three digits from the right. The loop walks downward, so insertions never
    /// shift the positions still to be visited. For 1234567, dots go in at 7, 4 and 1, giving
    /// "1.234.567.", and the trailing dot is removed to give "1.234.567". For 123, "123." becomes
    /// "123", and 0 stays "0".
    /// </summary>
    public static string IntToDecimalString(int value)
    {
        string result = value.ToString();
        int counter = 0;
        for (int i = result.Length; i > 0; i--)
        {
            if (counter % 3 == 0)
            {
                result = result.Insert(i, ".");
            }
            counter++;
        }
        result = result.Remove(result.Length - 1);
        return result;
    }
}
