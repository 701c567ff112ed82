/*
 * Whenever enabled, shows a league's name, run through MakeEnter and upper-cased, and its minimum
 * rating followed by "+".
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueMark : MonoBehaviour
{
    public Text LeagueName;
    public Text Rating;
    public int LeagueID;

    private void OnEnable()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        var leagueInfo = BalanceController.Instance.GetLeagueInfo(LeagueID);

        var str = TextController.Instance.getText(leagueInfo._Name);
        str = TextController.MakeEnter(str);

        LeagueName.text = str.ToUpper();

        var minRating = leagueInfo.MinRating;
        // Negative minimums are clamped, so -50 shows as "0+".
        if (minRating < 0)
            minRating = 0;

        Rating.text = string.Empty + minRating + "+";
    }
}
