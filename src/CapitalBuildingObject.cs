/*
 * Scene object for one capital building. It hides its sprite and collider and shows its empty
 * BuildingPlace until the stored level is above zero. It shows progress for pending upgrades and
 * hire queues, and turns a tap into either an instant finish or the BuildButtons popup. State
 * comes from CapitalController, looked up by ID alone for unique buildings or by ID and PlaceID
 * otherwise, and the object registers itself there in Start. FixedUpdate polls about every half
 * second to refresh the progress bar, the SpeedUpPanel and the level check, and SpeedUp queues the
 * building in PendingConfirmation before asking ServerController to finish it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CapitalBuildingObject : MonoBehaviour
{
    public int ID;
    public int PlaceID;

    /// <summary>
    /// Built once in Awake as ID.PlaceID, so both must be set in the inspector before Awake; later
    /// changes to them are not reflected.
    /// </summary>
    private string KeyID;

    public bool UniqueBuilding;

    ProgressScript ProgressBar;
    HireBar HireBarObject;
    float LastUpdateTime;

    bool CanHireUnits;
    bool showHireBar;

    PolygonCollider2D ThisCollider;
    public SpriteRenderer ThisRenderer;

    public GameObject AdditionalElements;

    BuildingPlace ThisBuildingPlace;

    SpeedUpPanel speedUpPanel;

    /// <summary>
    /// Upper bound of remaining time for which an ad-paid finish is offered.
    /// </summary>
    const float ADFreeBuild = 600;
    /// <summary>
    /// Remaining time at or below which the finish is free outside the tutorial.
    /// </summary>
    float FreeBuildingTime = 180; //default 180

    /// <summary>
    /// True when time remains and is at most FreeBuildingTime. While a tutorial is active, the
    /// bound becomes timeLeft itself, so any positive time counts. E.g. 120 left is free; 300 left
    /// is free only during a tutorial.
    /// </summary>
    bool IsFreeBuildTime(float timeLeft)
    {
        return timeLeft > 0 && timeLeft <= (!TutorialEngine.Instance.IsTutorActiveNow() ? FreeBuildingTime : timeLeft);
    }

    /// <summary>
    /// The ad window lies strictly above the free limit and up to ADFreeBuild: with the defaults,
    /// 181 to 600 qualify and 180 does not.
    /// </summary>
    bool IsFreeBuildWithAD(int timeLeft)
    {
        return timeLeft > FreeBuildingTime && timeLeft <= ADFreeBuild;
    }

    void Awake()
    {
        KeyID = MutableString.Start.Add(ID).Add(".").Add(PlaceID).Build();
        speedUpPanel = GetComponentInChildren<SpeedUpPanel>(true);
    }

    void Start()
    {
        ProgressBar = GetComponentInChildren<ProgressScript>();
        ThisRenderer = GetComponent<SpriteRenderer>();
        ThisCollider = GetComponent<PolygonCollider2D>();
        ThisBuildingPlace = GetComponentInChildren<BuildingPlace>();

        // Only these IDs get a HireBar, which must then exist among the children; for other IDs
        // HireBarObject stays null.
        CanHireUnits = (ID == 2 || ID == 6 || ID == 7 || ID == 8);

        if (CanHireUnits)
        {
            HireBarObject = GetComponentInChildren<HireBar>();
            HireBarObject.SetVisible(false);
        }

        // Registration comes before the first CheckLevel, whose tutorial branch iterates
        // capitalBuildingObjects.
        CapitalController.Instance.AddBuildingObject(this);
        CheckLevel();
    }

    void FixedUpdate()
    {
        // Limits the work to once every half second of game time, though FixedUpdate runs every
        // physics step.
        if ((Time.time - LastUpdateTime) > 0.5f)
        {
            LastUpdateTime = Time.time;
            UpdateProgress();
            CheckLevel();
        }
    }

    public string GetKeyID()
    {
        return KeyID;
    }

    /// <summary>
    /// Once set, CheckLevel skips the visibility update until ResetBuildingReady clears it, so a
    /// building once shown stays shown.
    /// </summary>
    bool BuildingReady = false;

    public void ResetBuildingReady()
    {
        BuildingReady = false;
    }

    public void CheckLevel()
    {
        if (!BuildingReady)
        {
            CapitalBuilding building;
            if (UniqueBuilding)
                building = CapitalController.Instance.GetBuilding(ID);
            else
                building = CapitalController.Instance.GetBuilding(ID, PlaceID);

            int level = 0;
            if (building != null)
            {
                level = building.Level;
            }

            // Before tutorial step 4, every building is treated as built whatever its stored
            // level.
            if (TutorialEngine.Instance.CurrentStepID < 4 && TutorialEngine.InProgress)
                level = 100;

            if (level > 0)
            {
                BuildingReady = true;
                ThisRenderer.enabled = true;
                ThisCollider.enabled = true;
                if (AdditionalElements != null)
                    AdditionalElements.SetActive(true);

                if (ThisBuildingPlace != null)
                    ThisBuildingPlace.gameObject.SetActive(false);
            }
            else
            {
                BuildingReady = false;
            }

            // Not built: hide the building and its collider and show the empty place instead.
            if (!BuildingReady)
            {
                ThisRenderer.enabled = false;
                ThisCollider.enabled = false;
                if (AdditionalElements != null)
                    AdditionalElements.SetActive(false);
                if (ThisBuildingPlace != null)
                    ThisBuildingPlace.gameObject.SetActive(true);
            }

            // At tutorial step 3 (strictly between 2 and 4), the extra elements of every
            // registered building are hidden, including ones just enabled above.
            if (TutorialEngine.Instance.CurrentStepID > 2 && TutorialEngine.Instance.CurrentStepID < 4 && TutorialEngine.InProgress)
            {
                foreach (var bp in CapitalController.Instance.capitalBuildingObjects)
                {
                    if (bp.Value.AdditionalElements != null)
                        bp.Value.AdditionalElements.SetActive(false);
                }
            }
        }

        // Runs on every call, even when BuildingReady is set. While the tutorial waits at step
        // 220, building 1 reaching level 2 moves it to step 240 and then reports step 220 to the
        // server chain.
        if (ID == 1 && TutorialEngine.Instance.CurrentStepID == 220)
        {
            CapitalBuilding building;
            if (UniqueBuilding)
                building = CapitalController.Instance.GetBuilding(ID);
            else
                building = CapitalController.Instance.GetBuilding(ID, PlaceID);

            int level = 0;
            if (building != null)
                level = building.Level;

            if (level > 1)
            {
                Debug.Log("Next Step Tawnhall Upgraded");
                int nextStep = 240;
                TutorialEngine.Instance.CurrentStepID = nextStep;
                TutorialEngine.Instance.SetStep(nextStep, false, false);
                ServerController.Instance.AddTurorialChainStep(220);
                ServerController.Instance.StartTutorialChain();
            }
        }
    }

    /// <summary>
    /// Returns completion time minus server time. It is 0 with no record or no pending timer, and
    /// negative when the timer has passed but is still set.
    /// </summary>
    public float GetTimeLeft()
    {
        CapitalBuilding building;
        if (UniqueBuilding)
            building = CapitalController.Instance.GetBuilding(ID);
        else
            building = CapitalController.Instance.GetBuilding(ID, PlaceID);

        if (building != null)
        {
            int doneTime = building.UpgradeTime;
            if (doneTime > 0)
            {
                int LeftTime = doneTime - TimeController.ServerTime;
                return LeftTime;
            }
        }

        return 0;
    }

    void UpdateProgress()
    {
        CapitalBuilding building;
        if (UniqueBuilding)
            building = CapitalController.Instance.GetBuilding(ID);
        else
            building = CapitalController.Instance.GetBuilding(ID, PlaceID);

        if (building != null)
        {
            int doneTime = building.UpgradeTime;
            if (doneTime > 0)
            {
                int LeftTime = doneTime - TimeController.ServerTime;

                // The bar shows only while time remains. The panel is refreshed even after time
                // has passed, when both checks are false and it hides.
                var visible = LeftTime > 0;
                ProgressBar.SetVisible(visible);

                if (visible)
                {
                    ProgressBar.SetTime(MainController.SecondsToTimer(LeftTime, true));
                }

                speedUpPanel.SetPanelState(IsFreeBuildTime(LeftTime), IsFreeBuildWithAD(LeftTime), this);
            }
            else
            {
                ProgressBar.SetVisible(false);

                speedUpPanel.SetPanelState(false, false, this);
            }

            // Each hire building reads its own set of ArmyTimerController counters; ID 6 uses the
            // Unit3 set and ID 7 the Unit2 set.
            if (CanHireUnits && HireBarObject != null)
            {
                if (building.BuildingID == 2) //Bare
                {
                    var lt = ArmyTimerController.Unit1Timer;
                    showHireBar = lt > 0;
                    if (showHireBar)
                    {
                        var sec = MainController.SecondsToTimer(lt, true);
                        HireBarObject.SetTime(sec);
                        // Progress is one minus the ratio of the two counters, e.g. FirstTimer1 30
                        // and FirstCreateTime1 120 give 1 - 0.25 = 0.75.
                        var progress = 1 - (float)ArmyTimerController.FirstTimer1 / ArmyTimerController.FirstCreateTime1;
                        HireBarObject.SetProgress(progress);
                        HireBarObject.SetHireUnit(ArmyTimerController.LastHireUnit1);
                    }
                }

                if (building.BuildingID == 6) //War Training 1
                {
                    var lt = ArmyTimerController.Unit3Timer;
                    showHireBar = lt > 0;
                    if (showHireBar)
                    {
                        var sec = MainController.SecondsToTimer(lt, true);
                        HireBarObject.SetTime(sec);
                        var progress = 1 - (float)ArmyTimerController.FirstTimer3 / ArmyTimerController.FirstCreateTime3;
                        HireBarObject.SetProgress(progress);
                        HireBarObject.SetHireUnit(ArmyTimerController.LastHireUnit3);
                    }
                }

                if (building.BuildingID == 7) //War Training 2
                {
                    var lt = ArmyTimerController.Unit2Timer;
                    showHireBar = lt > 0;
                    if (showHireBar)
                    {
                        var sec = MainController.SecondsToTimer(lt, true);
                        HireBarObject.SetTime(sec);
                        var progress = 1 - (float)ArmyTimerController.FirstTimer2 / ArmyTimerController.FirstCreateTime2;
                        HireBarObject.SetProgress(progress);
                        HireBarObject.SetHireUnit(ArmyTimerController.LastHireUnit2);
                    }
                }

                if (building.BuildingID == 8) //War Training 3
                {
                    var lt = ArmyTimerController.Unit4Timer;
                    showHireBar = lt > 0;
                    if (showHireBar)
                    {
                        var sec = MainController.SecondsToTimer(lt, true);
                        HireBarObject.SetTime(sec);
                        var progress = 1 - (float)ArmyTimerController.FirstTimer4 / ArmyTimerController.FirstCreateTime4;
                        HireBarObject.SetProgress(progress);
                        HireBarObject.SetHireUnit(ArmyTimerController.LastHireUnit4);
                    }
                }


                // showHireBar is a field, so when no branch matches it keeps its value from the
                // previous poll.
                HireBarObject.SetVisible(showHireBar);
            }
        }
    }

    /// <summary>
    /// A tap counts only when the event system has a selected object on the UI layer. It is ignored
    /// during the main tutorial, with two or more touches, while the map is scrolling or when the
    /// build popup is already open.
    /// </summary>
    void OnMouseUp()
    {
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            if (EventSystem.current.currentSelectedGameObject.layer == LayerMask.NameToLayer("UI"))
            {
                LogController.Log("Pressed Building" + ID, LogController.LogType.Info);
                if (TutorialEngine.InProgress)
                    return;

                // Reported before the touch and scroll checks, so it fires even when the popup
                // does not open.
                AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 1, AdditionalTutor.CHECK_TYPE.ACTION);

                if (Input.touchCount < 2 && !CapitalMap.Instance.IsScrolled() && !CapitalMap.OpenBuildButtons)
                {
                    ShowBuilding();
                }
            }
        }
    }

    public void ShowBuilding()
    {
        float LeftTime = GetTimeLeft();

        // A building inside the free window is finished at once instead of showing the popup.
        if (IsFreeBuildTime(LeftTime))
        {
            SpeedUp(false);
        }
        else
        {
            CapitalMap.Instance.ShowBuildButtons(gameObject, ID, PlaceID, UniqueBuilding);
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 1, AdditionalTutor.CHECK_TYPE.ACTION);
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_CAPITAL, 1, AdditionalTutor.CHECK_TYPE.ACTION);
            AdditionalTutor.Instance.Get.TutorailStep("TAXES", 1, AdditionalTutor.CHECK_TYPE.ACTION);
        }
    }

    public void SpeedUp(bool byAD = false)
    {
        CapitalBuilding building;
        if (UniqueBuilding)
            building = CapitalController.Instance.GetBuilding(ID);
        else
            building = CapitalController.Instance.GetBuilding(ID, PlaceID);

        if (building != null)
        {
            // The building is queued under KeyID only once, but the server request is sent again
            // on each call.
            if (!CapitalController.Instance.PendingConfirmation.ContainsKey(KeyID))
                CapitalController.Instance.PendingConfirmation.Add(KeyID, building);

            // The server identifies the building by DynamicID, not by ID or PlaceID.
            ServerController.Instance.FastFinishCapitalBuilding(building.DynamicID, byAD);
        }
    }
}
