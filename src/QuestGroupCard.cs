/*
 * Drives one quest-group card in the quest window. A card counts as active when its group is the
 * first one, or when the previous group has reached full reputation. setCardInfo fills the labels,
 * and makeActive switches between a green unlocked look and a gray locked look. makeActive also
 * stores the QuestWindow that pressedCard later calls, so it must run first. changeQuest,
 * getQuestID and getFirstActive choose which available quest is selected, through SelectedQuestID
 * and curQuestIndex.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestGroupCard : MonoBehaviour
{
    public int ID;

    public Image[] arrows;
    public Image border;
    public Image back;
    public GameObject LeftArrow;
    public Image Icon;
    
    public Text[] changeColorText;
    public Text nameLabel;
    
    public Text reputationCount;

    [SerializeField]
    private GameObject[] groupAwailObjs;
    [SerializeField]
    private GameObject[] groupClosedObjs;
  
    [SerializeField]
    private Text prevQGName;
    [SerializeField]
    private Text prevQGProgress;

    private QuestWindow questWindow;

    public int curQuestIndex = 0;

    private QuestGroup curGroup;

    public int SelectedQuestID;

    void Awake()
    {
        // Looked up once, from the ID the card has at Awake.
        curGroup = BalanceController.Instance.GetQuestGroup(ID);
    }

    /// <summary>
    /// Group IDs of 1 or less are always active. Otherwise, e.g., group 3 opens once group 2 shows
    /// 50 of 50 reputation and stays locked at 49.
    /// </summary>
    public bool checkActive()
    {
        QuestGroup curQG = BalanceController.Instance.GetQuestGroup(ID);
        bool isActive = false;
        if (ID > 1)
        {
            QuestGroup prevQG = BalanceController.Instance.GetQuestGroup(ID - 1);
            if (prevQG.CurrentReputation >= prevQG.ReputationMax)
            {
                isActive = true;
            }
        }
        else
        {
            isActive = true;
        }
        return isActive;
    }

    public void setCardInfo(QuestGroup item)
    {
        ID = item.ID;
        nameLabel.text = TextController.Instance.getText(item._Name, false).ToUpper();

        // An active group shows "40 / 100" while below its maximum and just the count once the
        // maximum is reached; a locked one shows the previous group's name and the reputation it
        // must reach.
        if (checkActive())
        {
            if (item.CurrentReputation < item.ReputationMax)
            {
                reputationCount.text = item.CurrentReputation + " / " + item.ReputationMax;
            }
            else
            {
                reputationCount.text = item.CurrentReputation.ToString();
            }
        }
        else
        {
            QuestGroup prevQG = BalanceController.Instance.GetQuestGroup(ID - 1);
            prevQGName.text = TextController.Instance.getText(prevQG._Name, false).ToUpper();
            prevQGProgress.text = prevQG.ReputationMax.ToString();
        }    
        Icon.sprite = Storage.Instance.getQuestIcon(ID);
        Icon.SetNativeSize();
    }


    /// <summary>
    /// The argument is replaced by checkActive's result, so the look always follows the reputation
    /// rule.
    /// </summary>
    public void makeActive(bool isActive)
    {
        isActive = checkActive();
        back.material = (isActive) ? null : Storage.Instance.grayMaterial;
        questWindow = QuestWindow.Instance;
        for (int i = 0; i < arrows.Length; i++)
        {
            arrows[i].sprite = (isActive) ? questWindow.greenCorners[i] : questWindow.grayCorners[i];
        }

        border.sprite = (isActive) ? questWindow.greenBorder : questWindow.grayBorder;
        back.sprite = (isActive) ? questWindow.greenBack : questWindow.blueBack;

        LeftArrow.SetActive(isActive);

        foreach (Text item in changeColorText)
        {
            item.color = (isActive) ? Color.green : Color.white;
        }


        for (int i = 0; i < groupAwailObjs.Length; i++)
        {
            groupAwailObjs[i].SetActive(isActive);
        }
        for (int i = 0; i < groupClosedObjs.Length; i++)
        {
            groupClosedObjs[i].SetActive(!isActive);
        }
    }

    public void pressedCard()
    {
        if(checkActive())
            questWindow.SetActiveQuestGroup(ID, false);
    }

    public int changeQuest(bool isSetQG)
    {
        QuestGroup curQG = BalanceController.Instance.GetQuestGroup(ID);

        Quest lastAvaliableQuest = curQG.GetLastAvaliableQuest();

        // Selection cycles through available quests: if the selected quest is the last available
        // one, or none is available, it resets so that the first is picked next.
        if (lastAvaliableQuest != null)
        {
            if (SelectedQuestID == lastAvaliableQuest.ID)
            {
                SelectedQuestID = -1;
            }
        }
        else
        {
            SelectedQuestID = -1;
        }

        // isSetQG forces the first available quest; otherwise the group supplies the one after the
        // current selection. Example: with available quests 4, 5 and 7 and 7 selected, the
        // selection wraps to 4. Returns -1 when nothing is found.
        if ((SelectedQuestID < 0) || (isSetQG))
        {
            Quest firstAvaliableQuest = curQG.GetFirstAvaliableQuest();
            if (firstAvaliableQuest != null)
            {
                SelectedQuestID = firstAvaliableQuest.ID;
                Debug.Log("SelectedQuest:" + SelectedQuestID);
                return SelectedQuestID;
            }
        }
        else
        {
            Quest nextAvaliableQuest = curQG.GetNextAvaliableQuest(SelectedQuestID);
            if (nextAvaliableQuest != null)
            {
                SelectedQuestID = nextAvaliableQuest.ID;
                Debug.Log("SelectedQuest:" + SelectedQuestID);
                return SelectedQuestID;
            }
        }

        Debug.Log("No Avaliable Quests");
        return -1;
    }

    public int getQuestID()
    {
        // Uses curQuestIndex as set by getFirstActive, and returns -1 if that quest is not
        // available.
        int questID = BalanceController.Instance.GetQuestGroup(ID).QuestList[curQuestIndex];
        Quest quest = BalanceController.Instance.GetQuest(questID);
        if (quest.Avaliable)
            return questID;
        return -1;
    }

    /// <summary>
    /// Scans QuestList in order and selects the first available quest, storing its index and ID.
    /// With none, curQuestIndex is left at 0, SelectedQuestID is unchanged and -1 is returned.
    /// </summary>
    public int getFirstActive()
    {
        QuestGroup curQG = BalanceController.Instance.GetQuestGroup(ID);
        curQuestIndex = 0;
        int index = 0;
        foreach (int item in curQG.QuestList)
        {
            Quest curQuest = BalanceController.Instance.GetQuest(item);
            if (curQuest.Avaliable)
            {
                curQuestIndex = index;
                SelectedQuestID = item;
                return SelectedQuestID;
            }
            index++;
        }
        return -1;
    }
}
