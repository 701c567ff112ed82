/*
 * Shows the opponent's name and the localized name of the league looked up by ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueResultPanel : MonoBehaviour {

    public Text PlayerName;
    public Text LeagueName;
	// Use this for initialization
	void Start () {
		
	}

    public void UpdateInfo(string EnemyName, int LeagueID)
    {
        PlayerName.text = EnemyName;
        LeagueInfo league = BalanceController.Instance.GetLeagueInfo(LeagueID);
        string tLabel = TextController.Instance.getText(league._Name, false);
        LeagueName.text = tLabel;
    }
}
