/*
 * Drives the quest screen: one QuestGroupCard per quest group in BalanceController, a single
 * QuestCard for the selected group's current quest, and a quest-point bar with a countdown to the
 * next point. Opening the window builds the group cards once, refreshes them, selects group 1 and
 * asks the server for fresh quest data. The server's OnQuestUpdate event then refreshes the groups
 * and points again. Group IDs double as card positions, since the selected card is read at index
 * curGroupID - 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened window; QuestCard reaches the
    /// window through it.
    /// </summary>
    public static QuestWindow Instance;

    public QuestCard questCard;

    public Sprite[] greenCorners;
    public Sprite[] grayCorners;

    public Sprite greenBack;
    public Sprite blueBack;
    public Sprite greenBorder;
    public Sprite grayBorder;
    
    public Image QuestBar;
    public Text QuestPointCount;
    public Text QuestPointTimeLeft;
    public Text Title;
    public Text Title2;

    public SpriteBar DifficultyBar;

    public Transform groupGardsContainer;
    public GameObject groupGardPrefab;

    /// <summary>
    /// Zero means no group has been selected yet; group IDs used for indexing start at 1.
    /// </summary>
    private int curGroupID;

    private List<QuestGroupCard> groupCards = new List<QuestGroupCard>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ServerController.OnQuestUpdate += OnServerUpdate;//подписка на событие
    }

    void OnDestroy()
    {
        // Unsubscribing from the static event stops it from holding and calling this destroyed
        // window.
        ServerController.OnQuestUpdate -= OnServerUpdate;
    }

    private void OnEnable()
    {
        // Cards are created only while the container is empty, so reopening the window reuses
        // them.
        if (this.groupGardsContainer.childCount == 0)
        {
            fillContainer();
        }
        updateGroupsInfo();
        SetActiveQuestGroup(1,true);
        UpdateWindow();
        ServerController.Instance.UpdateQuests();
    }

    private void OnServerUpdate()
    {
        updateGroupsInfo();
        UpdateWindow();
    }

    public void Close()
    {
        Interface.Instance.CloseQuestWindow();
    }

    public void Back()
    {
        Interface.Instance.CloseQuestWindow();
    }

    private void fillContainer()
    {
        Dictionary<int, QuestGroup> dic = BalanceController.Instance.QuestGroupList;

        foreach (KeyValuePair<int, QuestGroup> pair in dic)
        {
            GameObject go = Instantiate(this.groupGardPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(this.groupGardsContainer);
            go.transform.localScale = Vector3.one;

            QuestGroupCard groupCard = go.GetComponent<QuestGroupCard>();
            groupCards.Add(groupCard);
        }
    }

    private void updateGroupsInfo()
    {
        Dictionary<int, QuestGroup> dic = BalanceController.Instance.QuestGroupList;

        int count = 0;

        foreach (KeyValuePair<int, QuestGroup> pair in dic)
        {            
            // Cards are matched to groups by enumeration order, so groupCards must hold one card
            // per dictionary entry, as fillContainer creates them.
            this.groupCards[count].setCardInfo(pair.Value);
            count++;
        }
    }

    public void SetActiveQuestGroup(int ID,bool isStartInit = false)
    {
        int prev = this.curGroupID;

        //1) find selected group and set Active or make transparent
        for(int i=0;i<groupCards.Count;i++)//all cards
        {            
            this.groupCards[i].makeActive(ID == this.groupCards[i].ID);
        }
        
        //3)change to new groupID
        LogController.Log(MutableString.Start.Add("Change Quest Group: prev").Add(curGroupID).Add(";next:").Add(ID).Build(), LogController.LogType.Info);
        this.curGroupID = ID;

        //4)what do we need load quest or not?
        if (prev != ID || prev == 0||isStartInit)
        {
            changeQuest(true);
        }
    }

    public void setQuestCard(int curQuest)
    {
        this.questCard.setCard(BalanceController.Instance.GetQuest(curQuest));  
    }

    public void changeQuest(bool isChangeQG)
    {
        // The card is addressed as curGroupID - 1, so group 1 maps to card 0. A returned ID of 0
        // or less means the group has no available quest.
        int questID = this.groupCards[this.curGroupID - 1].changeQuest(isChangeQG);

        if (questID > 0)
        {
            setQuestCard(questID);
            questCard.SetActive(true);
        }
        else //no avaliable quest
        {
            questCard.SetActive(false);
        }
    }

    public void startQuest()
    {
        QuestGroup qGroup = BalanceController.Instance.GetQuestGroup(this.curGroupID);

        int Cost = Player.Instance.GetReadyArmyCost();

        // Only a ready army with a nonzero cost may start a quest; otherwise a message explains
        // that an army is needed.
        if (Cost > 0)//you have civs!
        {
            if (qGroup.HasAvaliableQuest())
            {
                Quest qst = BalanceController.Instance.GetQuest(this.groupCards[this.curGroupID - 1].SelectedQuestID);

                if (qst != null && qst.Avaliable)
                {

                    ConditionInfo cond = BalanceController.Instance.getConditionInfo(qst.ConditionID);

                    // The server call is made only when every check passes: the group has a quest,
                    // the selected quest exists and is available, and enough quest points remain.
                    if (Interface.Instance.HasEnoughRes(cond.QuestPoints, ResourceType.QuestPoints))
                    {
                        ServerController.Instance.StartQuest(qst.DynamicQuestID);
                    }
                }
            }
        }
        else
        {
            Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText("msg.difficult_quest"));
            LogController.Log("You need to hire army to start quest", LogController.LogType.Info);
        }
    }

    public void UpdateWindow()
    {
        int curPoints = Player.QuestPoints;
        int maxPoints = BalanceController.Instance.GetMaxQuestPoints();

        // Float division gives the bar fraction, capped at 1 so stored points above the maximum
        // still show a full bar; for example, 7 of 10 fills 0.7.
        float fAmmount = (float)curPoints / (float)maxPoints;

        if (fAmmount > 1f) fAmmount = 1f;

        this.QuestBar.fillAmount = fAmmount;

        this.QuestPointCount.text = string.Empty + curPoints + "/" + maxPoints;
    }

    private float LastUpdate;

    void FixedUpdate()
    {
        // FixedUpdate runs on the physics step, and this gate limits timer refreshes to about once
        // per second.
        if (Time.time - LastUpdate > 1f)
        {
            LastUpdate = Time.time;
            UpdateTimer();
        }
    }

    private void UpdateTimer()
    {
        // Adding one period keeps the value non-negative for small clock offsets, because C# %
        // keeps the sign of the dividend. With a 600 s period and 150 s since the last point, 750
        // % 600 gives 150 elapsed, so 450 s remaining is shown.
        int time_spended = TimeController.ServerTime + BalanceController.QuestPointGenPeriod - Player.LastQuestPointTime;

        int left = time_spended % BalanceController.QuestPointGenPeriod;
        int passed = BalanceController.QuestPointGenPeriod - left;

        string str = MainController.SecondsToTimer(passed,false);

        string inMin = TextController.Instance.getText("Label_In");

        this.QuestPointTimeLeft.text = "+1 " + inMin + " " + str;

        // When a period has just completed, the server is asked for updated quest data so the new
        // point appears.
        if (left == 0)
        {
            ServerController.Instance.UpdateQuests();
        }
    }


    public void BuyQuestPoints()
    {
        LogController.Log("Buy Points",LogController.LogType.Info);
    }
}
