/*
 * Shows a quest group's name in upper case and the name of its reputation level.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestResultPanel : MonoBehaviour {

    public Text QuestFactionName;
    public Text QuestReputation;
    
	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void UpdateInfo(int QuestGroup)
    {
        QuestGroup curQG = BalanceController.Instance.GetQuestGroup(QuestGroup);
        string tLabel = TextController.Instance.getText(curQG._Name, false);
        QuestFactionName.text = tLabel.ToUpper();
        // The level ID comes from the group's current and maximum reputation, and its display name
        // from TextController.
        int reputationID = BalanceController.Instance.DefineReputation(curQG.CurrentReputation, curQG.ReputationMax);
        string rLabel = TextController.Instance.GetReputationName(reputationID);
        QuestReputation.text = rLabel;
    }
}
