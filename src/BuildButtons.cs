/*
 * Drives the popup of action buttons over a selected capital building. On enable it fills the
 * name, description and level from BalanceController and CapitalController data. It then picks
 * either a speed-up button with a crystal price or an upgrade button, depending on whether the
 * building has a pending UpgradeTime. SelectedBuildingID, SelectedPlaceID and IsUnique must be set
 * before the object is enabled, since OnEnable reads them. Build, Upgrade and Open close the
 * popup, store the building in CapitalMap.CurrentBuildingID and open the matching window; SpeedUp
 * instead asks the building's scene object to finish its timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildButtons : MonoBehaviour
{

    public GameObject OpenButton;
    public GameObject BuildButton;
    public GameObject UpgradeButton;
    public GameObject SpeedUpButton;

    public Text BuildingName;
    public Text Description;
    public Text CrystalCount;
    public Text LevelLabel;

    public Vector3 LeftPosition;
    public Vector3 CenterPosition;

    /// <summary>
    /// Building type shown; UpdateInfo does nothing while it is zero or negative.
    /// </summary>
    public int SelectedBuildingID;
    /// <summary>
    /// Picks one of several copies of a non-unique building; UpdateInfo ignores it when IsUnique is
    /// true.
    /// </summary>
    public int SelectedPlaceID;

    /// <summary>
    /// When true, UpdateInfo looks the building up by ID alone instead of by ID and place.
    /// </summary>
    public bool IsUnique;

    float OpenTime = 0;

    /// <summary>
    /// Crystal price from the last UpdateInfo call, set only while time remains on the timer;
    /// SpeedUp checks the player's crystals against it.
    /// </summary>
    int curPrice = 0;
    [SerializeField]
    private SoundData sound;

    /// <summary>
    /// Refreshes the content each time the popup is shown, so the caller must set the selection
    /// fields first.
    /// </summary>
    void OnEnable()
    {
        UpdateInfo();
        OpenTime = Time.time;
        LogController.Log(transform.localPosition, LogController.LogType.Info);
    }

    public void PressBack()
    {

    }

    public void UpdateInfo()
    {
        if (SelectedBuildingID > 0)
        {
            UISound.PlaySoundData(sound);
            var binfo = BalanceController.Instance.GetCapitalBuilding(SelectedBuildingID);
            if (binfo != null)
            {
                LogController.Log(binfo._Name, LogController.LogType.Info);
                BuildingName.text = TextController.Instance.getText(binfo._Name);
                Description.text = TextController.Instance.getText(binfo._Description);
            }

            CapitalBuilding building;
            if (IsUnique)
                building = CapitalController.Instance.GetBuilding(SelectedBuildingID);
            else
                building = CapitalController.Instance.GetBuilding(SelectedBuildingID, SelectedPlaceID);

            if (building != null)
            {
                LevelLabel.text = "" + building.Level;
                // A positive UpgradeTime means construction or an upgrade is running, so the
                // speed-up button replaces build and upgrade.
                if (building.UpgradeTime > 0)
                {
                    // At level 0 the speed-up button is the only action and is centred; during an
                    // upgrade it moves to the left position. Only x changes, keeping its y and z.
                    if (building.Level == 0)
                    {
                        Vector3 newPos = SpeedUpButton.transform.localPosition;
                        newPos.x = CenterPosition.x;
                        SpeedUpButton.transform.localPosition = newPos;
                    }
                    else
                    {
                        Vector3 newPos = SpeedUpButton.transform.localPosition;
                        newPos.x = LeftPosition.x;
                        SpeedUpButton.transform.localPosition = newPos;
                    }

                    // Remaining time is completion time minus server time, e.g. UpgradeTime 1000
                    // and ServerTime 940 leave 60, which GetSpeedUpPrice turns into crystals. A
                    // passed but still set timer shows a price of 0.
                    int LeftTime = building.UpgradeTime - TimeController.ServerTime;
                    if (LeftTime > 0)
                    {
                        curPrice = BalanceController.Instance.GetSpeedUpPrice(LeftTime);
                        CrystalCount.text = curPrice.ToString();
                    }
                    else
                        CrystalCount.text = "0";

                    SpeedUpButton.SetActive(true);
                    UpgradeButton.SetActive(false);
                    BuildButton.SetActive(false);
                }
                else
                {
                    SpeedUpButton.SetActive(false);
                    UpgradeButton.SetActive(true);
                }
            }
            else
            {
                // No record for this building: only speed-up is hidden, and the other buttons keep
                // their current state.
                SpeedUpButton.SetActive(false);
            }
        }

        OpenTime = Time.time;
    }

    public void Close()
    {
        CapitalMap.Instance.CloseBuildingButtons();
    }

    public void Build()
    {
        LogController.Log("Build", LogController.LogType.Info);
        // Reports step 2 of the BUILD_CAPITAL helper tutorial; CapitalBuildingObject.ShowBuilding
        // reports step 1 of other sequences when the popup opens.
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, 2, AdditionalTutor.CHECK_TYPE.ACTION);
        Close();
        // Records the selection in CapitalMap.CurrentBuildingID before opening the window.
        CapitalMap.CurrentBuildingID = SelectedBuildingID;
        Interface.Instance.OpenCapitalBuild();
    }

    /// <summary>
    /// NotBuilded shows only the build button; any other mode shows open and upgrade. SpeedUpButton
    /// is not touched here, only in UpdateInfo.
    /// </summary>
    public void SetMode(BuildWindowMode mode)
    {
        if (mode == BuildWindowMode.NotBuilded)
        {
            BuildButton.SetActive(true);
            OpenButton.SetActive(false);
            UpgradeButton.SetActive(false);
        }
        else
        {
            BuildButton.SetActive(false);
            OpenButton.SetActive(true);
            UpgradeButton.SetActive(true);
        }
    }

    public void Upgrade()
    {
        LogController.Log("Upgrade", LogController.LogType.Info);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_CAPITAL, 2, AdditionalTutor.CHECK_TYPE.ACTION);
        Close();
        CapitalMap.CurrentBuildingID = SelectedBuildingID;
        Interface.Instance.OpenCapitalBuild();
    }

    public void SpeedUp()
    {
        LogController.Log("Speed Up", LogController.LogType.Info);

        Close();
        CapitalMap.CurrentBuildingID = SelectedBuildingID;

        // Looked up by ID and place here, whatever IsUnique says.
        var building = CapitalController.Instance.GetBuilding(SelectedBuildingID, SelectedPlaceID);

        // The key has the form BuildingID.PlaceID, the same form as CapitalBuildingObject.KeyID,
        // and selects the scene object in capitalBuildingObjects.
        string key = MutableString.Start.Add(building.BuildingID)
            .Add(".").Add(building.PlaceID).Build();

        // Nothing happens when no object is registered under the key or HasEnoughRes reports too
        // few crystals for curPrice; the popup is already closed either way.
        if (CapitalController.Instance.capitalBuildingObjects.ContainsKey(key)
            && Interface.Instance.HasEnoughRes(curPrice, ResourceType.Crystals))
        {
            var capitalObject = CapitalController.Instance.capitalBuildingObjects[key];
            capitalObject.SpeedUp();
        }
    }

    public void Open()
    {
        if (SelectedBuildingID > 0)
        {


            // Step 2 of HIRE, UPGRADE_UNIT and TAXES is reported before the building's own window
            // opens.
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 2, AdditionalTutor.CHECK_TYPE.ACTION);
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 2, AdditionalTutor.CHECK_TYPE.ACTION);
            AdditionalTutor.Instance.Get.TutorailStep("TAXES", 2, AdditionalTutor.CHECK_TYPE.ACTION);

            Close();
            CapitalMap.CurrentBuildingID = SelectedBuildingID;
            CapitalMap.Instance.OpenBuilding(SelectedBuildingID);
        }
    }

}
