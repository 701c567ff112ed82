/*
 * Window showing the current level, income, and next-level upgrade cost and time for the capital
 * building chosen in CapitalMap. OnEnable copies CapitalMap.CurrentBuildingID, picks the icon and
 * sound for it and fills the texts. UpdateWindow also runs whenever ServerController raises
 * OnCapitalUpdate, but returns early while the window is inactive. Building 3 shows tax income
 * from stat 1; every other ID shows harvest from stat 2. A timer refreshed about once a second
 * shows the remaining upgrade time.
 */
using UnityEngine;
using UnityEngine.UI;

public class HouseBuildingWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several windows exist, the last one awakened wins.
    /// </summary>
    public static HouseBuildingWindow Instance;

    public Text CurrentLevel;
    public Text FieldsHousesCount;
    public Text IncomeLabel;

    public Text TimerLeft;
    public Text DescLabel;
    public Text FieldHouseText;

    public Text UpgradeTime;
    public Text UpgradeCost;

    public Text IncomeNextLevel;
    public Text HouseCountNext;
    public Text CitizensCountNext;

    public Text IncomeDesc;

    public GameObject CitizensPanel;
    public Text CitizensCount;

    public Image buildIco;
    public Sprite[] icons;

    CapitalBuildingInfo CurrentBuilding;
    CapitalBuilding ThisBuilding;
    public ImageSwitcher ResourceImage;

    public int CurrentBuildID;

    float LastTimerUpdate;
    [SerializeField]
    private SoundData[] soundData;


    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Subscribed once in Start, so the handler stays attached while the window is inactive and
        // relies on the activeSelf check.
        ServerController.OnCapitalUpdate += UpdateWindow;
    }

    void OnEnable()
    {
        CurrentBuildID = CapitalMap.CurrentBuildingID;
        // Icons are indexed by building ID minus one, so icons needs an entry for every ID that
        // can open here.
        buildIco.sprite = icons[CurrentBuildID - 1];
        // ID 17 plays the second sound; every other ID plays the first.
        UISound.PlaySoundData(soundData[CurrentBuildID == 17 ? 1 : 0]);
        UpdateWindow();
    }

    void FixedUpdate()
    {
        if ((Time.time - LastTimerUpdate) > 1f)
        {
            LastTimerUpdate = Time.time;
            UpdateTimerLeft();
        }
    }

    public void UpdateWindow()
    {
        if (!gameObject.activeSelf)
            return;

        if (CurrentBuildID > 0)
        {
            // The place comes from CapitalMap.CurrentPlaceID at this moment, while the ID was
            // copied on enable.
            ThisBuilding = CapitalController.Instance.GetBuilding(CurrentBuildID, CapitalMap.CurrentPlaceID);

            int Level = 0;
            if (ThisBuilding != null)
            {
                Level = ThisBuilding.Level;
            }

            // The houses count is always 5, regardless of level.
            FieldsHousesCount.text = "" + 5;
            CurrentLevel.text = "" + Level;

            LogController.Log(CurrentBuildID,LogController.LogType.Info);
            var bInfo = BalanceController.Instance.GetCapitalBuilding(CurrentBuildID);
            CurrentBuilding = bInfo;

            DescLabel.text = TextController.Instance.getText(bInfo._Description);
            LogController.Log("key:" + bInfo._Description , LogController.LogType.Info);

            int NextLevel = Level + 1;

            var levelInfo = bInfo.GetLevelInfo(NextLevel);
            if (levelInfo != null)
            {
                // Cost and time come from the first positive entry among the five BuildConditionID
                // slots of the next level. When none is positive or there is no next level, the
                // previous texts remain.
                for (int i = 0; i < 5; i++)
                {
                    int CondId = levelInfo.BuildConditionID[i];
                    if (CondId > 0)
                    {
                        var cond = BalanceController.Instance.getConditionInfo(CondId);
                        UpgradeCost.text = "" + cond.Gold;
                        string tstr = MainController.SecondsToTimer(cond.Time, true);
                        UpgradeTime.text = tstr;
                        break;
                    }
                }
            }

            CitizensCountNext.text = "+0";

            HouseCountNext.text = "+0";

            MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(bInfo._Name);

            var tblevel = bInfo.GetLevelInfo(Level);
            if (CurrentBuildID == 3)
            {
                FieldHouseText.text = TextController.Instance.getText("Label_Houses");
                IncomeDesc.text = TextController.Instance.getText("TaxPerHour");

                var stat = tblevel.GetStat(1);
                if (stat != null)
                {
                    IncomeLabel.text = "" + stat.Value;
                }

                if (levelInfo != null)
                {
                    var s = levelInfo.GetStat(1);
                    // Next-level income is shown as a difference, with a missing current stat
                    // counted as 0, e.g. 150 next against 100 now shows +50.
                    int sdif = s.Value - (stat != null ? stat.Value : 0);
                    IncomeNextLevel.text = "+" + sdif;
                }
                ResourceImage.SetActive(0);
                // Citizens shown are 100 per level.
                CitizensCount.text = "" + (Level * 100);
                CitizensPanel.SetActive(true);

            }
            else
            {
                IncomeDesc.text = TextController.Instance.getText("Label_Harvest");
                FieldHouseText.text = TextController.Instance.getText("Label_Fields");
                var stat = tblevel.GetStat(2);
                if (stat != null)
                {
                    IncomeLabel.text = "" + stat.Value;
                }
                if (levelInfo != null)
                {
                    var s = levelInfo.GetStat(2);
                    int sdif = s.Value - (stat != null ? stat.Value : 0);
                    IncomeNextLevel.text = "+" + sdif;
                }
                CitizensCount.text = "" + (Level * 100); ;
                ResourceImage.SetActive(1);
                CitizensPanel.SetActive(true);
            }

            UpdateTimerLeft();
        }
    }

    /// <summary>
    /// Negative remaining time is clamped to 0, which hides the timer; with no building record the
    /// timer keeps its last state.
    /// </summary>
    public void UpdateTimerLeft()
    {
        if (ThisBuilding != null)
        {
            var NextUpgradeTime = ThisBuilding.UpgradeTime;
            int RestTime = NextUpgradeTime - TimeController.ServerTime;
            if (RestTime < 0)
                RestTime = 0;

            if (RestTime > 0)
            {
                var sec = MainController.SecondsToTimer(RestTime, true);
                TimerLeft.text = sec;
                TimerLeft.gameObject.SetActive(true);
            }
            else
            {
                TimerLeft.gameObject.SetActive(false);
            }
        }
    }

    public void Close()
    {
        Interface.Instance.CloseHouseWindow();
    }

}
