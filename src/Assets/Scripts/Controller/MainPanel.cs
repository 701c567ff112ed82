/*
 * Drives the main HUD, showing level and progress, glory, army cost against command points, gold,
 * crystals, provision, league and division, and switching the top bar between two layouts. Awake
 * publishes the instance through a static field. Start subscribes to user model, currency and map
 * events, so UpdateInfo reruns on model updates and currency changes go to the matching
 * DynamicPanel's change animation. Most values are written to both a main and a "Top" label so
 * either layout shows them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : MonoBehaviour
{
    public Text LevelLabel;
    public Text GloryLabel;
    public Text CommandPointsLabel;
    public Text CommandPointsLabelTop;
    public Text GoldLabel;
    public Text GoldLabelTop;
    public Text CrystalLabel;
    public Text CrystalLabelTop;
    public Text ProvisionLabel;
    public Text ProvisionLabelTop;
    public Text WindowTitle;

    public GameObject CapitalButton;
    public GameObject GlobalButton;
    public GameObject NextIslandButton;
    public GameObject dailyOfferBtn;

    public ButtonsActiveAlign buttonsActiveAlign;

    public Image LevelImageBar;
    public static MainPanel Instance;

    public GameObject AnimTextPrefabUp;
    public GameObject AnimTextPrefabDown;

    public DynamicPanel LevelPanel;
    public DynamicPanel GoldPanel;
    public DynamicPanel ProvisionPanel;
    public DynamicPanel CrystalPanel;
    public DynamicPanel GloryPanel;
    public DynamicPanel ArmyPointsPanel;

    public Image LeagueIconSmall;
    public Image DivisionIcon;

    public Text LevelProgressText;

    private void Awake () {
        Instance = this;
    }

    /// <summary>
    /// Normal mode is set before any data event can arrive, so the layouts and DynamicPanels start
    /// in state 1.
    /// </summary>
    private void Start () {
        OnlineBuffer.OnUserModelUpdate += UpdateInfo;
        SetPanelMode(PanelMode.Normal);
        OnlineBuffer.OnGoldChanged += ChangeGoldAnimation;
        OnlineBuffer.OnCrystalChanged += ChangeCrystalAnimation;
        OnlineBuffer.OnProvisionChanged += ChangeProvisionAnimation;
        MapController.OnMapUpdated += CheckIslandStatus;
    }

    public void CheckIslandStatus () {
        // The next-island button shows only when the current island is finished and another island
        // map exists, and it is rechecked on every map update.
        NextIslandButton.gameObject.SetActive(MapController.Instance.IsIslandFinished() && MapController.Instance.HasNextIslandMap());
    }

    [SerializeField]
    private GameObject[] topPanelsMode;

    public enum PanelMode
    {
        Normal,
        WindowOpen,
        Tournament
    }

    public void SetPanelMode ( PanelMode mode ) {
        // Normal maps to state 1, while WindowOpen and Tournament both map to state 2 and look the
        // same here; GloryPanel is not switched.
        int index = (mode == PanelMode.Normal) ? 1 : 2;
        topPanelsMode[0].SetActive(index == 1);
        topPanelsMode[1].SetActive(index == 2);

        GoldPanel.SetState(index);
        ProvisionPanel.SetState(index);
        CrystalPanel.SetState(index);
        ArmyPointsPanel.SetState(index);
        LevelPanel.SetState(index);
    }

    public void ChangeGoldAnimation ( int amount ) {
        GoldPanel.ShowResourceChange(amount);
    }

    public void ChangeCrystalAnimation ( int crystal ) {
        CrystalPanel.ShowResourceChange(crystal);
    }

    public void ChangeProvisionAnimation ( int provision ) {
        ProvisionPanel.ShowResourceChange(provision);
    }

    public void SetCapitalMode () {
        GlobalButton.SetActive(true);
        CapitalButton.SetActive(false);
    }

    public void SetGlobalMode () {
        GlobalButton.SetActive(false);
        CapitalButton.SetActive(true);
    }

    public void UpdateInfo () {
        LevelLabel.text = Player.Level.ToString();
        GloryLabel.text = Player.Glory.ToString();

        // Shows army cost over command points, e.g. "12/20", and writes it to both labels.
        CommandPointsLabelTop.text =   CommandPointsLabel.text = MutableString.Start.Add(Player.Instance.GetArmyCost()).Add("/").Add(Player.CommandPoints).ToString();

        GoldLabelTop.text = GoldLabel.text = Player.Gold.ToString();
        CrystalLabelTop.text = CrystalLabel.text = Player.DonateCurrency.ToString();
        ProvisionLabelTop.text = ProvisionLabel.text = Player.Provision.ToString();

        // Progress within the level uses the previous level's TotalExp as the floor (0 when there
        // is none) and the current level's TotalExp as the ceiling; e.g. floor 300, ceiling 500
        // and Exp 380 give "80/200" and a fill of 0.4.
        int totalLevelMinExp = 0;
        LevelInfo level = BalanceController.Instance.GetLevel(Player.Level - 1);
        if ( level != null ) {
            totalLevelMinExp = level.TotalExp;
        }

        LevelInfo currentLevel = BalanceController.Instance.GetLevel(Player.Level);
        // With no data for the current level, the bar and the progress text keep their old values.
        if ( currentLevel != null ) {
            int totalLevelMaxExp = currentLevel.TotalExp;
            int maxExp = totalLevelMaxExp - totalLevelMinExp;
            int exp = Player.Exp - totalLevelMinExp;
            float fill = 0;

            // A zero or negative span leaves the bar empty instead of dividing by zero.
            if ( maxExp > 0 ) {
                fill = (float)exp / maxExp;
            }
            LevelImageBar.fillAmount = fill;

            LevelProgressText.text = (string.Empty + exp + "/" + maxExp);
        }

        // A missing sprite leaves the previous icon in place; SetNativeSize resizes the image to
        // the new sprite.
        Sprite leagueIcon = Storage.Instance.GetLeagueIconMini(Player.LeagueID);
        if ( leagueIcon != null ) {
            LeagueIconSmall.sprite = leagueIcon;
            LeagueIconSmall.SetNativeSize();
        }

        int divisioLevel = LeagueController.GetDivision(Player.LeagueID);
        Sprite divisionImage = Storage.Instance.GetDivisionIcon(divisioLevel);
        if ( divisionImage != null ) {
            DivisionIcon.sprite = divisionImage;
            DivisionIcon.SetNativeSize();
        }
    }
}
