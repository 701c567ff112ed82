/*
 * Displays one quest: its numbered title, its group's description, gold, crystal and reputation
 * rewards, the MagicDust amount from its reward info and the quest-point cost from its condition.
 * SetActive greys the button when no quest is available. changeData asks QuestWindow for another
 * quest in the current group.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestCard : MonoBehaviour
{
    public Text Name;
    public Text Desc;
    public Text difficulty;
    public Text rewardGold;
    public Text rewardProvision;
    public Text rewardUserCommands;
    public Text questProgress;
    public Text questPoints;
    public Image ButtonImage;

    public void setCard(Quest quest)
    {
        // The title is the localized label plus the quest index; for example, index 4 gives the
        // label followed by " 4", uppercased below.
        string name = TextController.Instance.getText("Label_QuestName") + " " + quest.questIndex;

        Name.text = name.ToUpper();

        QuestGroup qg = BalanceController.Instance.GetQuestGroup(quest.QuestGroupID);

        Desc.text = TextController.Instance.getText(qg._Description,Desc);
        RewardInfo rInfo = BalanceController.Instance.getRewardInfo(quest.RewardID);

        rewardGold.text = quest.RewardGold.ToString();
        rewardProvision.text = quest.RewardCrystal.ToString();

        questProgress.text = MutableString.Start.Add("+").Add(quest.ReputationBonus).ToString();
               
        rewardUserCommands.text = rInfo.MagicDust.ToString();

        ConditionInfo cond = BalanceController.Instance.getConditionInfo(quest.ConditionID);

        questPoints.text = cond.QuestPoints.ToString();
    }

    public void SetActive(bool value)
    {
        if (value)
        {
            // A null material returns the image to Unity's default UI material, undoing the grey
            // one.
            this.ButtonImage.material = null;
        }
        else
        {
            this.ButtonImage.material = Interface.Instance.GreyMaterial;
        }
    }

	public void changeData()
	{
		QuestWindow.Instance.changeQuest(false);
	}

}
