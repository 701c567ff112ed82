/*
 * Runs one storyline step on screen as a tap-driven state machine. StartStep loads the step's
 * localized texts and brings the adviser in, and a tap then shows the answer buttons. ButtonAnswer
 * reports the pick to the server and fetches its reward, and StepAnswer shows the result. A
 * further tap plays the adviser out and starts the reward panel, and a last tap closes everything.
 * Panels switch by animating the fill of two mask images, and a block panel swallows taps while
 * anything animates. Awake must run first, since it caches the masks, loads the language file and
 * sets the static Instance that the sound accessors use.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

public class StorylineController : MonoBehaviour
{
    [UnityEngine.SerializeField] private GameObject messageContent;
    [UnityEngine.SerializeField] private Text messageText;
    [UnityEngine.SerializeField] private GameObject buttonsContent;
    [UnityEngine.SerializeField] private Text[] buttonText;
    [UnityEngine.SerializeField] private Text speekerName;
    [UnityEngine.SerializeField] private Text speeker;
    [UnityEngine.SerializeField] private float AnimSpeed;

    [UnityEngine.SerializeField] private StorylineReward rewardContent;
    [UnityEngine.SerializeField] private SkeletonGraphic advicer;

    [UnityEngine.SerializeField] private TouchBlocker touchBlocker;

    private UnityEngine.UI.Image textMask;
    private UnityEngine.UI.Image buttonMask;

    /// <summary>
    /// StepAnswer is subscribed to this in Awake, so invoking it moves the step from the answer
    /// buttons to the chosen result.
    /// </summary>
    public static Action StoryLineUpdate;

    private StaticClasses.StoryLine curLine;
    private int curAnswer;
    private Stage curStage;

    private StoryLangFile curLangFile;
    private RewardInfo curRewardInfo;

    [UnityEngine.SerializeField, UnityEngine.Header("Sounds")]
    private SoundData[] winLoose;
    [UnityEngine.SerializeField]
    private SoundData moveEnd;


    private static StorylineController Instance;
    /// <summary>
    /// Index 1 is the win sound and index 0 the loss sound, so winLoose needs at least two entries.
    /// </summary>
    public static SoundData WinLoose(bool isWin) { return Instance.winLoose[isWin?1:0]; }
    public static SoundData MoveEnd { get { return Instance.moveEnd; } }

    private void Awake()
    {
        textMask = messageContent.GetComponent<UnityEngine.UI.Image>();
        buttonMask = buttonsContent.GetComponent<UnityEngine.UI.Image>();
        LoadLangFile();
        StoryLineUpdate += StepAnswer;
        ServerController.OnLanguageChange += LoadLangFile;

        Instance = this;
    }

    public void StartStep()
    {
        // When IsStoryEnded reports true for the current step ID, the method leaves without
        // touching the UI or the stage.
        if (StaticData.Instance.Get.IsStoryEnded(Player.Instance.currentStorylineStepID))
        {
            return;
        }
        curLine = StaticData.Instance.Get.StorylineByID(Player.Instance.currentStorylineStepID);
        LogController.Log($"Current step {Player.Instance.currentStorylineStepID}", LogController.LogType.Info);
        // Texts are looked up in the language file by step ID, so localization needs an entry at
        // that index whose result list is at least as long as curLine.results; the returned
        // StoryLine's fields are overwritten with the localized strings.
        curLine.description = curLangFile.localization[Player.Instance.currentStorylineStepID].Desc;
        for (int id = Player.Instance.currentStorylineStepID, i = 0; i < curLine.results.Length; i++)
        {
            curLine.results[i].description = curLangFile.localization[id].result[i].res;
            curLine.results[i].name = curLangFile.localization[id].result[i].ans;
        }

        messageText.text = TextController.Instance.getText(curLine.description, messageText);
        curStage = Stage.QUESTION_STAGE;
        // Input stays blocked until the adviser's In animation ends and FillImage reveals the
        // text, which unblocks it.
        touchBlocker.BlockInput(true);
        SetSpeakerName(false);
        advicer.gameObject.SetActive(true);
        SetAdviserAnimation("In", false);
        Player.isStorylineWait = false;
    }

    public void LoadLangFile()
    {
        // Loads StoryLang/<language key> from Resources; Awake also subscribes this to language
        // changes, so the file is reloaded on each change.
        curLangFile = (StoryLangFile)Resources.Load("StoryLang/"+ Storage.Instance.GetLanguageKey(MainController.CurrentLanguage).ToString());
    }
    
    public void ButtonAnswer(int buttonID)
    {
        curAnswer = buttonID;
        // buttonID indexes curLine.results directly, so it must be below the result count; the
        // reward info is fetched here and kept until RewardStep shows it.
        ServerController.Instance.SendStorylineStep(curLine.results[buttonID].id);
        curRewardInfo = BalanceController.Instance.getRewardInfo(curLine.results[buttonID].reward_id);
        LogController.Log(MutableString.Start.Add("Reward ID:").Add(curLine.results[buttonID].reward_id).Build(), LogController.LogType.Info);
    }

    private void StepAnswer()
    {
        messageText.text = TextController.Instance.getText(curLine.results[curAnswer].description, messageText);
        StartCoroutine(FillWithSwap(0f, buttonMask, 1f, textMask));
        SetSpeakerName(true);
        SetAdviserAnimation("Talk", true);
        curStage = Stage.END_STAGE;
    }
    
    public void StartChoose()
    {
        curStage = Stage.EMPY;
        // Step 0 never offers a choice: the ID is bumped to 1, running fills are stopped and the
        // next step starts from scratch.
        if (Player.Instance.currentStorylineStepID == 0)
        {
            Player.Instance.currentStorylineStepID++;
            StopAllCoroutines();
            StartStep();
            return;
        }

        SetSpeakerName(true);
        SetAdviserAnimation("Idle", true);
        // Empties the text mask first, which hides the message and shows the buttons, and then
        // fills the button mask.
        StartCoroutine(FillWithSwap(0f, textMask, 1f, buttonMask));

        // Buttons beyond the result count are hidden through their parent object; e.g. four
        // buttons with two results show buttons 0 and 1 only.
        for (int i = 0; i < buttonText.Length; i++)
        {
            bool flag = i < curLine.results.Length;
            buttonText[i].transform.parent.gameObject.SetActive(flag);
            if (flag)
            {
                buttonText[i].text = TextController.Instance.getText(curLine.results[i].name, buttonText[i]);
            }
        }
    }

    private void RewardStep()
    {
        // Reached from AnimationFinished once Out ends; taps stay blocked until StorylineReward
        // calls RewardAnimEnd.
        curStage = Stage.REWARD;

        messageContent.SetActive(false);

        rewardContent.StartReward(curRewardInfo);
    }

    public void RewardAnimEnd()
    {
        touchBlocker.BlockInput(false);
    }

    public void EndStep()
    {
        // Resets the panel for the next StartStep: it re-enables the message content that
        // RewardStep hid and clears the reward cards.
        gameObject.SetActive(false);
        messageContent.SetActive(true);
        rewardContent.EndReward();
        curStage = Stage.EMPY;
        OnlineBuffer.Instance.InvokeUpdate();
    }

    private void Update()
    {
        // No tap is handled while the block panel is active, so fills and adviser animations can't
        // be skipped.
        if (touchBlocker.IsTouchBlocked)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            // Taps in any stage without a case below are ignored.
            switch (curStage)
            {
                case Stage.QUESTION_STAGE:
                    {
                        StartChoose();
                        break;
                    }
                case Stage.END_STAGE:
                    {
                        touchBlocker.BlockInput(true);
                        SetAdviserAnimation("Out", false);
                        break;
                    }
                case Stage.REWARD:
                    {
                        EndStep();
                        break;
                    }
            }
        }
    }

    private void ContentActive(bool isMessage)
    {
        messageContent.SetActive(isMessage);
        buttonsContent.SetActive(!isMessage);
    }

    private void SetSpeakerName(bool isYou)
    {
        // With isYou the label shows the Story_You text and the name is the player's name after
        // ApplyRTL; otherwise the label is empty and the adviser name key is used.
        speeker.text = isYou ? TextController.Instance.getText("Story_You") : string.Empty;
        speekerName.text = TextController.Instance.getText(isYou ? TextController.ApplyRTL(Player._Name) : "Story_Adviser_Name");
    }

    private IEnumerator FillImage(float targetFill, UnityEngine.UI.Image curImage, bool isBlocked = false)
    {
        // MoveTowards lands exactly on targetFill, so the equality test ends the loop; e.g. with
        // AnimSpeed 2 at 60 fps each frame moves about 0.033, and a fill from 0 to 1 takes about
        // half a second.
        while (curImage.fillAmount != targetFill)
        {
            curImage.fillAmount = Mathf.MoveTowards(curImage.fillAmount, targetFill, Time.deltaTime * AnimSpeed);
            yield return null;
        }
        if (targetFill == 0)
        {
            // Only an emptied mask swaps panels: emptying buttonMask shows the message, and
            // emptying textMask shows the buttons.
            ContentActive(curImage == buttonMask);
        }
        if (isBlocked)
        {
            touchBlocker.BlockInput(false);
        }
    }

    private IEnumerator FillWithSwap(float firstFill, UnityEngine.UI.Image firstImage, float secondFill, UnityEngine.UI.Image secondImage)
    {
        // Input is blocked for the whole swap, and the two fills run one after the other because
        // each is awaited.
        touchBlocker.BlockInput(true);

        yield return StartCoroutine(FillImage(firstFill, firstImage));
        yield return StartCoroutine(FillImage(secondFill, secondImage));

        touchBlocker.BlockInput(false);
    }

    private void SetAdviserAnimation(string state, bool isLoop)
    {
        advicer.initialSkinName = "default";
        advicer.startingAnimation = state;
        advicer.startingLoop = isLoop;
        // A negative y means the adviser was parked off screen after Out, so it is moved back 0.2
        // s later.
        if (advicer.rectTransform.anchoredPosition.y < 0)
        {
            Invoke(nameof(ResetAdvPos), 0.2f);
        }
        // Clear and Initialize(true) rebuild the skeleton so the starting animation fields take
        // effect, and the Complete handler is attached to the new AnimationState.
        advicer.Clear();
        advicer.Initialize(true);
        advicer.AnimationState.Complete += AnimationFinished;
    }
    private void AnimationFinished(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Only track 0 is checked. Finishing Out starts the reward and parks the adviser below the
        // screen; finishing In switches to the looping Talk animation and reveals the text,
        // unblocking input when done.
        if (state.GetCurrent(0).Animation.Name == "Out")
        {
            RewardStep();
            advicer.rectTransform.anchoredPosition = new Vector2(-250, -1000);            
        }
        else if(state.GetCurrent(0).Animation.Name == "In")
        {
            SetAdviserAnimation("Talk", true);
            StartCoroutine(FillImage(1f, textMask, true));
        }
    }
    private void ResetAdvPos()
    {
        advicer.rectTransform.anchoredPosition = new Vector2(-250, 0);
    }

    [Serializable]
    private struct TouchBlocker
    {
        public GameObject blockPanel;
        public bool IsTouchBlocked
        {
            get
            {
                // Blocked exactly when the panel object itself is active, whatever the state of
                // its parents.
                return blockPanel.activeSelf;
            }
        }

        public void BlockInput(bool isBlock)
        {
            blockPanel.SetActiveSafe(isBlock);
        }
    }

    private enum Stage
    {
        EMPY,
        QUESTION_STAGE,
        ANSWER_STAGE,
        END_STAGE,
        REWARD
    }
}
