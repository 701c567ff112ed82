/*
 * Fills in the opponent's name; the league label is set to an empty string whatever league ID is
 * passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RushResultPanel : MonoBehaviour {

    public Text PlayerName;
    public Text LeagueName;

	public void UpdateInfo(string EnemyName, int LeagueID)
    {
        PlayerName.text = EnemyName;
        LeagueInfo league = BalanceController.Instance.GetLeagueInfo(LeagueID);
        string tLabel = TextController.Instance.getText(league._Name, false);
        LeagueName.text = string.Empty;
    }
}
