/*
 * UpdateTutorial picks the tutorial to run from BalanceController.Instance.advTutorial and loads
 * its Chain. Game code then reports player actions through TutorailStep and the Check methods,
 * which move currentStep, switch step hints, and call Finish when IsDone sees the goal met. Finish
 * sends the step to the server through SetTutorialStep and stops the chain, and the next
 * UpdateTutorial picks what follows. current, currentTutorial, currentStep and isStarted are set
 * together by UpdateTutorial and cleared together by Stop, while a tutorial waiting for its reward
 * is tracked apart and paid out by CollectReward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The contextual ("additional") tutorials: static tutorials with id >= 1009, each one a chain of hinted steps
// (tap a city or building, press a button ...) that ends when its goal is reached; then its reward can be collected.
public class AdditionalTutor : MonoBehaviour
{
    public static Singleton<AdditionalTutor> Instance = new Singleton<AdditionalTutor>();

    public const string CAPTURE = "CAPTURE";
    public const string BUILD_IN = "BUILD_IN";
    public const string UPGRADE_CAPITAL = "UPGRADE_CAPITAL";
    public const string HIRE = "HIRE";
    public const string UPGRADE_UNIT = "UPGRADE";
    /// <summary>
    /// Converts implicitly to the string "BUILD_CAPITAL", so it can be passed wherever a chain name
    /// is expected, and it also carries the number of its first step.
    /// </summary>
    public static readonly BuildCapitalChain BUILD_CAPITAL = new BuildCapitalChain();
    private const string TAXES = "TAXES";
    private const string COMMAND = "COMMAND";

    public enum RewardType
    {
        GOLD,
        DONATE,
        CRYSTALS,
        UNITS
    }

    /// <summary>
    /// How TutorailStep treats a report: ACTION advances when it names the awaited step, CANCEL
    /// goes back to step 1, CHECK_END finishes only if the goal is met, and END finishes at once.
    /// </summary>
    public enum CHECK_TYPE
    {
        CANCEL,
        ACTION,
        CHECK_END,
        END
    }

    // The chain name "BUILD_CAPITAL" that also names its first step (tap a free building place).
    public class BuildCapitalChain
    {
        /// <summary>
        /// Step number that callers pass with this chain's first report; 1 matches the step that
        /// SetStep(1) starts at.
        /// </summary>
        public readonly int BUILD_CAPITAL_1 = 1;

        public static implicit operator string(BuildCapitalChain chain)
        {
            return "BUILD_CAPITAL";
        }
    }

    /// <summary>
    /// Serializable description of one tutorial's chain, matched to a tutorial by TutorialID; Name
    /// selects the goal test in IsDone and the filters in the Check methods.
    /// </summary>
    [Serializable]
    public class Chain
    {
        public int TutorialID;
        public string Name;
        public int TargetID;           // city id (CAPTURE, BUILD_IN) or unit id (HIRE, UPGRADE)
        public int BuildingID;         // capital building to tap (0: any)
        public int PlaceID;            // its place (0: any)
        public int TargetValue;        // level, building count or command points to reach
        public GameObject[] StepHints; // hint shown while step i + 1 is awaited
    }

    public Chain[] Chains;
    public GameObject TutorPanel;
    public Text TutorName;
    public Text TutorDescription;
    public GameObject RewardButton;

    /// <summary>
    /// True exactly while current and currentTutorial are set; the members below read current only
    /// when it is true.
    /// </summary>
    public bool isStarted;

    private Chain current;
    private Tutorial currentTutorial;
    /// <summary>
    /// First tutorial waiting for its reward; it is found anew on each UpdateTutorial and is shown
    /// in preference to the running tutorial.
    /// </summary>
    private Tutorial rewardTutorial;
    private int currentStep;
    /// <summary>
    /// Id of the last tutorial sent as done, so UpdateTutorial does not pick it again before the
    /// server marks it complete.
    /// </summary>
    private int sentTutorialID;

    public int UnitIDTarget
    {
        get
        {
            // Only HIRE and UPGRADE chains give a unit target; 0 means none.
            return isStarted && (current.Name == HIRE || current.Name == UPGRADE_UNIT) ? current.TargetID : 0;
        }
    }

    // Picks the first additional tutorial that is open (its condition step done, itself not done) and shows it.
    public void UpdateTutorial()
    {
        Tutorial next = null;
        rewardTutorial = null;
        // The loop covers every tutorial: the first one waiting for its reward becomes
        // rewardTutorial, and the first other open one that has a chain becomes next. Nothing is
        // picked while TutorialEngine.InProgress is true.
        foreach (Tutorial tutorial in BalanceController.Instance.advTutorial)
        {
            if (tutorial.isWaitForReward)
            {
                if (rewardTutorial == null)
                {
                    rewardTutorial = tutorial;
                }
            }
            else if (next == null && !TutorialEngine.InProgress && tutorial.ID != sentTutorialID
                && !OnlineBuffer.Instance.IsCompleteTutorialStep(tutorial.ID)
                && (tutorial.ConditionStepID == 0 || OnlineBuffer.Instance.IsCompleteTutorialStep(tutorial.ConditionStepID))
                && GetChain(tutorial.ID) != null)
            {
                next = tutorial;
            }
        }
        if (next == null)
        {
            Stop();
        }
        else if (next != currentTutorial)
        {
            Stop();
            current = GetChain(next.ID);
            currentTutorial = next;
            isStarted = true;
            SetStep(1);
            // The goal may already be reached, for example a city captured earlier, so the
            // tutorial finishes at once instead of showing hints.
            if (IsDone(current))
            {
                Finish();
            }
        }
        UpdatePanel();
    }

    public void TutorailStep(string name, int step, CHECK_TYPE type)
    {
        if (!isStarted || current.Name != name)
        {
            return;
        }
        switch (type)
        {
            case CHECK_TYPE.ACTION:
                // An ACTION for another step is ignored, so steps must come in order: while step 2
                // is awaited, a report of step 1 or 3 changes nothing.
                if (step == currentStep)
                {
                    SetStep(step + 1);
                }
                break;
            case CHECK_TYPE.CANCEL:
                // CANCEL resets only when it names the step being awaited.
                if (step == currentStep)
                {
                    SetStep(1);
                }
                break;
            case CHECK_TYPE.CHECK_END:
                if (IsDone(current))
                {
                    Finish();
                }
                break;
            case CHECK_TYPE.END:
                Finish();
                break;
        }
    }

    // Without a step: CANCEL restarts the chain whatever step it is at.
    public void TutorailStep(string name, CHECK_TYPE type)
    {
        if (isStarted && current.Name == name && type == CHECK_TYPE.CANCEL)
        {
            SetStep(1);
        }
        else
        {
            // Other types fall back to the current step, so an ACTION without a step always
            // advances one step while the chain of that name runs.
            TutorailStep(name, currentStep, type);
        }
    }

    public bool CheckCurCityID(int cityID)
    {
        // While no CAPTURE or BUILD_IN chain runs, every city is allowed; a TargetID of 0 allows
        // any city.
        if (!isStarted || (current.Name != CAPTURE && current.Name != BUILD_IN))
        {
            return true;
        }
        return current.TargetID == 0 || current.TargetID == cityID;
    }

    public bool CheckCurUnitID(int unitID)
    {
        // Unlike the city check, this is false whenever no HIRE chain runs.
        return isStarted && current.Name == HIRE && (current.TargetID == 0 || current.TargetID == unitID);
    }

    public bool CheckCapitalBuildID(int buildingID, int placeID)
    {
        // A BuildingID of 0 allows every building and place.
        if (!isStarted || current.BuildingID == 0)
        {
            return true;
        }
        return current.BuildingID == buildingID && (current.PlaceID == 0 || current.PlaceID == placeID);
    }

    // After a city battle: the capture may have reached the goal, and a new tutorial may be open.
    public void CheckCityActions(int tax)
    {
        if (isStarted && IsDone(current))
        {
            Finish();
        }
        UpdateTutorial();
    }

    // After the capital buildings changed: a build or upgrade may have reached the goal.
    public void CheckCapitalBuild()
    {
        if (isStarted && IsDone(current))
        {
            Finish();
        }
    }

    // The reward button: collects the reward of a done tutorial.
    public void CollectReward()
    {
        // The reward is collected only once the server reports the tutorial step complete.
        if (rewardTutorial == null || !OnlineBuffer.Instance.IsCompleteTutorialStep(rewardTutorial.ID))
        {
            return;
        }
        if (ResourcesParticles.THIS != null)
        {
            ResourcesParticles.THIS.StartMove(rewardTutorial.rewardType);
        }
        // The tutorial's entry in OnlineBuffer.MyTutorials is sent, not its id. rewardTutorial is
        // cleared at once and comes back only if a later UpdateTutorial still sees
        // isWaitForReward.
        ServerController.Instance.RewardTutorial((int)OnlineBuffer.Instance.MyTutorials[rewardTutorial.ID]);
        rewardTutorial = null;
        UpdatePanel();
    }

    private Chain GetChain(int tutorialID)
    {
        if (Chains != null)
        {
            foreach (Chain chain in Chains)
            {
                if (chain.TutorialID == tutorialID)
                {
                    return chain;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Goal test by chain name. Math.Max sets floors, so a TargetValue of 0 still needs one city
    /// building or building level 1, and unit level 2; BUILD_IN with TargetValue 3 needs three
    /// buildings. Names with no case, such as HIRE, never finish here and need an END report.
    /// </summary>
    private bool IsDone(Chain chain)
    {
        switch (chain.Name)
        {
            case CAPTURE:
            {
                CityBalance city = BalanceController.Instance.GetCityBalance(chain.TargetID);
                return city != null && city.Captured != 0;
            }
            case BUILD_IN:
            {
                CityBalance city = BalanceController.Instance.GetCityBalance(chain.TargetID);
                return city != null && city.buildingsInCity.Count >= Math.Max(1, chain.TargetValue);
            }
            case "BUILD_CAPITAL":
            case UPGRADE_CAPITAL:
            {
                // A PlaceID above 0 narrows the test to that place; otherwise the building found
                // by its id alone is tested.
                CapitalBuilding building = chain.PlaceID > 0
                    ? CapitalController.Instance.GetBuilding(chain.BuildingID, chain.PlaceID)
                    : CapitalController.Instance.GetBuilding(chain.BuildingID);
                return building != null && building.Level >= Math.Max(1, chain.TargetValue);
            }
            case UPGRADE_UNIT:
                return Player.Instance.GetUnitLevel(chain.TargetID) >= Math.Max(2, chain.TargetValue);
            case COMMAND:
                return Player.CommandPoints >= chain.TargetValue;
        }
        return false;
    }

    private void Finish()
    {
        // Read before Stop, because Stop nulls currentTutorial.
        sentTutorialID = currentTutorial.ID;
        ServerController.Instance.SetTutorialStep(currentTutorial.ID);
        Stop();
        UpdatePanel();
    }

    private void Stop()
    {
        if (current != null)
        {
            // Step 0 hides every hint of the chain, since no hint index equals -1.
            ShowHint(current, 0);
        }
        current = null;
        currentTutorial = null;
        currentStep = 0;
        isStarted = false;
    }

    private void SetStep(int step)
    {
        currentStep = step;
        ShowHint(current, step);
    }

    private void ShowHint(Chain chain, int step)
    {
        if (chain.StepHints == null)
        {
            return;
        }
        for (int i = 0; i < chain.StepHints.Length; i++)
        {
            // Step i + 1 maps to hint i; a step beyond the hint count leaves all hints hidden.
            chain.StepHints[i].SetActive(i == step - 1);
        }
    }

    private void UpdatePanel()
    {
        // A waiting reward takes the panel over the running tutorial, and the reward button shows
        // only then.
        Tutorial shown = rewardTutorial != null ? rewardTutorial : currentTutorial;
        TutorPanel.SetActive(shown != null);
        RewardButton.SetActive(rewardTutorial != null);
        if (shown != null)
        {
            TutorName.text = TextController.Instance.getText(shown.NameTutorial);
            TutorDescription.text = TextController.Instance.getText(shown.Description);
        }
    }
}
