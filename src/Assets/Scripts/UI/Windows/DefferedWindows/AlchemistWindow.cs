/*
 * Runs the alchemist window for general science upgrades. On its first enable it builds the four
 * branches from CardPrefab and subscribes to OnlineBuffer's common-science event. Every enable
 * refreshes all registered upgrade buttons and shows upgrade 1 in the detail panel.
 * DisplayScienceUpgrade fills in the description, value, level and price, and sets the button and
 * icons from the state BalanceController reports; LearnCommonUpgrade acts on the same state and
 * sends a server request. The server's OnScienceUpdate event, subscribed in Awake, redraws the
 * selected upgrade and plays the card animation.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AlchemistWindow : MonoBehaviour
{

    #region Singleton
    public static AlchemistWindow Instance;
    #endregion

    #region References
    public GameObject CardPrefab;
    public GameObject BigCardPrefab;
    public GameObject CardsRoot;
    public GameObject AvaliableRoot;
    Vector3 CardInitPos = new Vector3(-320.5f, 98.80f, 0);
    Vector3 AvaliableInit = new Vector3(83.2f, -61.8f, 0);
    public Image CurrentUpgradeIcon;
    public GeneralBranch[] Branches;
    public Text BranchName;
    public Text Description;
    public Text Price;
    public Image UpgradeButton;
    public Text UpgradeButtonText;
    public Text CurrentValue;
    public Text NextValue;
    public Material GreyMaterial;
    /// <summary>
    /// The upgrade shown in the detail panel. DisplayScienceUpgrade sets it, and LearnCommonUpgrade
    /// and the server refresh read it.
    /// </summary>
    GeneralUpgrade CurrentSelectedUpgrade;
    public Image MainScienceIcon;
    public Image MainBackgroundIcon;
    public Sprite Lock;
    public GameObject particles;
    #endregion

    public List<CommonScienceUpgradeButton> CardList = new List<CommonScienceUpgradeButton>();
    public List<CommonScienceUpgradeButton> AvaliableCards = new List<CommonScienceUpgradeButton>();


    float offsetX = 90f, offsetY = 82f;
    int columnCount = 5, rowCount = 4;

    float BigOffset = 92f;
    int avaliableCount = 3;

    #region Upgrades
    public GameObject PriceHolder;
    public GameObject Upgraded;
    public Text LevelText;
    #endregion

    /// <summary>
    /// Buttons keyed by ID. UpdateButtons refreshes all of them, and OnEnable treats an empty map
    /// as not yet initialized.
    /// </summary>
    public Dictionary<int, CommonScienceUpgradeButton> UpgradeButtons = new Dictionary<int, CommonScienceUpgradeButton>();

    private Animator anim;

    #region Unity Callbacks

    [SerializeField]
    private SoundData soundData;

    [SerializeField]
    private SoundData updateSound;

    private void Awake()
    {
        Instance = this;
        anim = GetComponent<Animator>();

        // Both handlers run on every server science update, in subscription order: the redraw
        // first, then the animation.
        ServerController.OnScienceUpdate += UpdateActiveScience;
        ServerController.OnScienceUpdate += ScienceUpdateAnim;
    }

    private void UpdateActiveScience()
    {
        DisplayScienceUpgrade(CurrentSelectedUpgrade);
    }

    private void ScienceUpdateAnim()
    {
        UISound.PlaySoundData(updateSound);
        // Layer -1 plays the first state found with that name, restarting it from time 0.
        anim.Play("AlchemistCard", -1, 0);
    }

    private void OnEnable()
    {
        particles.SetActive(false);
        // Branch setup and the OnlineBuffer subscription run only while UpgradeButtons is empty.
        if (UpgradeButtons.Count == 0)
        {
            InitializeBranches();
            OnlineBuffer.OnUserCommonScienceUpdate += UpdateButtons;
        }
        UpdateButtons();
        // Every time the window opens, the detail panel starts on general upgrade 1.
        GeneralUpgrade commonUpgrade = BalanceController.Instance.GetGeneralUpgrade(1);
        DisplayScienceUpgrade(commonUpgrade);
        UISound.PlaySoundData(soundData);
    }
    #endregion

    #region Interface Callbacks
    public void Close()
    {
        Interface.Instance.CloseAlchemistWindow();
    }
    public void Back()
    {
        Interface.Instance.CloseAlchemistWindow();
    }
    #endregion

    private void UpdateCards()
    {
        foreach (CommonScienceUpgradeButton button in CardList)
        {
            // Each card in CardList is set to state 1 before it redraws.
            button.SetState(1);
            button.UpdateInfo();
        }

    }

    public void UpdateButtons()
    {
        foreach (KeyValuePair<int, CommonScienceUpgradeButton> button in UpgradeButtons)
        {
            button.Value.UpdateInfo();
        }
    }

    #region Branches Initializer
    public void InitializeBranches()
    {
        // Branches must hold at least four entries; branch i gets ID i + 1, so the IDs run from 1
        // to 4.
        for (int i = 0; i < 4; i++)
        {
            Branches[i].Initialize(i + 1, CardPrefab);
        }
    }
    #endregion

    #region Displayer
    public void DisplayScienceUpgrade(GeneralUpgrade upgrade)
    {

        GeneralScienceBranch currentBranch = BalanceController.Instance.GetGeneralBranch(upgrade.BranchID);
        // Text keys are built from the branch ID; for example, branch 3 gives science.com.3 and
        // science.name.3.
        string descRef = "science.com." + upgrade.BranchID;
        string branchName = "science.name." + upgrade.BranchID;
        bool isPercent = false;
        if (upgrade.BranchID == 3)
        {
            isPercent = true;
        }
        // Branch 1 picks variant .2 and a percent value when its first bonus has ID 14, and
        // variant .1 otherwise.
        if (upgrade.BranchID == 1)
        {
            if (upgrade.BonusList[0].ID == 14)
            {
                isPercent = true;
                descRef = "science.com." + upgrade.BranchID + ".2";
            }
            else
            {
                descRef = "science.com." + upgrade.BranchID + ".1";
            }
        }
        if (upgrade.BranchID == 4)
        {
            // Branch 4 uses the upgrade's 1-based position in its branch list: an upgrade at index
            // 2 gives science.com.4.dis.3, and an ID not in the list gives position 0.
            descRef = "science.com." + upgrade.BranchID + ".dis." + (currentBranch.UpgradeList.IndexOf(upgrade.ID) + 1);
        }

        string Desc = TextController.Instance.getText(descRef);
        // Branch 2 appends a location phrase chosen by the first bonus ID, 15 to 18; any other ID
        // adds nothing.
        if (upgrade.BranchID == 2)
        {
            GeneralUpgradeBonus genBonus = upgrade.BonusList[0];
            switch (genBonus.ID)
            {
                case 15:
                    Desc += " " + TextController.Instance.getText("in_barracks");
                    break;
                case 16:
                    Desc += " " + TextController.Instance.getText("in_shooting");
                    break;
                case 17:
                    Desc += " " + TextController.Instance.getText("in_stables");
                    break;
                case 18:
                    Desc += " " + TextController.Instance.getText("in_gunsmith");
                    break;
            }
        }

        Description.text = Desc;
        BranchName.text = TextController.Instance.getText(branchName);

        // Percent values are multiplied by 100, so 0.05 shows "+5%". Branch 4 and a null bonus
        // list show no value.
        if (upgrade.BonusList != null && upgrade.BranchID < 4)
            if (isPercent)
                CurrentValue.text = "+" + (upgrade.BonusList[0].Value * 100) + "%";
            else CurrentValue.text = "+" + upgrade.BonusList[0].Value;
        else CurrentValue.text = string.Empty;

        CurrentSelectedUpgrade = upgrade;
        string levelRef = TextController.Instance.getText("Label_lvl");
        // The level is the same 1-based position in the branch list used for branch 4
        // descriptions.
        LevelText.text = levelRef + " " + (currentBranch.UpgradeList.IndexOf(upgrade.ID) + 1);
        int unlockState = BalanceController.Instance.GetCommonScienceUpgradeState(upgrade);
        ConditionInfo conditionInfo = BalanceController.Instance.getConditionInfo(upgrade.upgrade_condition_ID);
        
        // The price shows the provision cost of the upgrade condition in every state.
        Price.text = string.Empty + conditionInfo.Provision;

        // State 0 shows the lock sprite and greys everything. State 1 allows learning. State 2
        // hides the button as learned. State 3 keeps the real icon but greys it as closed.
        if (unlockState == 0)
        {
            UpgradeButton.gameObject.SetActive(true);
            UpgradeButton.material = GreyMaterial;
            UpgradeButtonText.text = string.Empty + TextController.Instance.getText("Label_Closed");
            MainScienceIcon.sprite = Lock;
            MainScienceIcon.material = GreyMaterial;
            MainBackgroundIcon.material = GreyMaterial;
        }
        else if (unlockState == 1)
        {
            UpgradeButton.gameObject.SetActive(true);
            UpgradeButton.material = null;
            UpgradeButtonText.text = string.Empty + TextController.Instance.getText("Label_Learn");
            MainScienceIcon.sprite = Storage.Instance.GetAlchemistIcon(CurrentSelectedUpgrade.ID);
            MainScienceIcon.material = null;
            MainBackgroundIcon.material = null;
        }
        else if (unlockState == 2)
        {
            UpgradeButton.gameObject.SetActive(false);
            UpgradeButton.material = null;
            UpgradeButtonText.text = string.Empty + TextController.Instance.getText("Label_Learned");
            MainScienceIcon.sprite = Storage.Instance.GetAlchemistIcon(CurrentSelectedUpgrade.ID);
            MainScienceIcon.material = null;
            MainBackgroundIcon.material = null;
        } else if (unlockState == 3)
        {
            UpgradeButton.gameObject.SetActive(true);
            UpgradeButton.material = GreyMaterial;
            UpgradeButtonText.text = string.Empty + TextController.Instance.getText("Label_Closed");
            MainScienceIcon.sprite = Storage.Instance.GetAlchemistIcon(CurrentSelectedUpgrade.ID);
            MainScienceIcon.material = GreyMaterial;
            MainBackgroundIcon.material = GreyMaterial;
        }

        // Only the learned state swaps the price block for the upgraded marker.
        if (unlockState == 2)
        {
            PriceHolder.SetActive(false);
            Upgraded.SetActive(true);
        }
        else
        {
            PriceHolder.SetActive(true);
            Upgraded.SetActive(false);
        }

    }
    #endregion

    #region Avaliable Upgrades
    public void UpdateAvaliable()
    {
        foreach(CommonScienceUpgradeButton button in AvaliableCards)
        {
            button.SetState(4);
        }
    }
    public void LoadAvaliableCards()
    {
        // Cards are laid out in a row starting at AvaliableInit, each BigOffset further right,
        // with IDs from 1; the three cards sit at x = 83.2, 175.2 and 267.2.
        Vector3 pos = AvaliableInit;
        int id = 1;
        for (int i = 0; i < avaliableCount; i++)
        {

            GameObject button = Instantiate(BigCardPrefab, pos, Quaternion.identity) as GameObject;
            // localPosition and localScale are set after parenting, so each card sits relative to
            // AvaliableRoot at the prefab's scale.
            button.transform.SetParent(AvaliableRoot.transform);
            
            button.transform.localScale = BigCardPrefab.transform.localScale;
            button.transform.localPosition = pos;
            CommonScienceUpgradeButton CupgradeButton = button.GetComponent<CommonScienceUpgradeButton>();
            CupgradeButton.ID = id;
            AvaliableCards.Add(CupgradeButton);

            pos.x += BigOffset;
            id++;
        }
    }
    #endregion

    public void LearnCommonUpgrade()
    {
        // Nothing happens while no upgrade is selected.
        if(CurrentSelectedUpgrade!=null)
        {
            int state = BalanceController.Instance.GetCommonScienceUpgradeState(CurrentSelectedUpgrade);
            ConditionInfo condition = BalanceController.Instance.getConditionInfo(CurrentSelectedUpgrade.upgrade_condition_ID);

            switch (state)
            {
                case 0:
                    LogController.Log("Sciene " + CurrentSelectedUpgrade.ID + " is LOCKD", LogController.LogType.Info);
                    break;
                case 1:
                    LogController.Log("Upgrade Sciene " + CurrentSelectedUpgrade.ID, LogController.LogType.Info);
                    // Only state 1 with enough provision sends the server request; every other
                    // state just logs.
                    if (Interface.Instance.HasEnoughRes(condition.Provision,ResourceType.Provision))
                    {
                        ServerController.Instance.UpgradeGeneralScience(CurrentSelectedUpgrade.ID);
                    }
                    break;
                case 2:
                    LogController.Log("Sciene " + CurrentSelectedUpgrade.ID + " is Learned", LogController.LogType.Info);
                    break;
                case 3:
                    LogController.Log("Requiers previous science", LogController.LogType.Info);
                    break;
            }

        }
    }
}
