/*
 * Draws one row of the clan war ranking for its index: the clan from ClanWarController, with its
 * rating, member count, glory, level and flag. The row is highlighted when the clan is the
 * player's own. When the clan has a match, the row adds the opponent's name, flag and score;
 * otherwise it shows a localized wait label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarElement: GroupElement
{
	public Image Back;
    public Text Clan1Name;
    public Text Clan2Name;
    public Text Scores;
    public Text PlaceLabel;
    public Text ClanLevel;
    public Text Members;
    public Text LeaguePoints;
    public Text TotalGlory;
    public Image Clan1Flag;
    public Image Clan2Flag;

    /// <summary>
    /// Runs from GroupElement.Ini after index is set; it reads ClanWarListWindow.Instance, so that
    /// window must exist.
    /// </summary>
    public override void UpdateInfo()
	{
		ClanInfo element = ClanWarController.Instance.GetClanAtIndex(index);
		// An index with no clan returns early, and the row keeps whatever it showed before.
		if (element == null) {
			return;
		}
		if (element.ClanID == ClanController.Instance.ClanID) {
			Back.color = ClanWarListWindow.Instance.SelectColor;
			Back.gameObject.SetActive(true);
		} else {
			Back.gameObject.SetActive(false);
		}
		Clan1Name.text = element.Name;
		LeaguePoints.text = element.ClanWarRating.ToString();
		Members.text = element.MembersCount.ToString();
		TotalGlory.text = element.Glory.ToString();
		ClanLevel.text = element.Level.ToString();
		Clan1Flag.sprite = Storage.Instance.GetLanguageIcon(element.Country);

		// Places are 1-based, so index 0 shows "1".
		PlaceLabel.text = (index + 1).ToString();

		ClanWarMatch currentMatch = ClanWarController.Instance.GetMatchWithClan(element.ClanID);
        bool hasMathc = (currentMatch != null);
        Clan2Flag.gameObject.SetActive(hasMathc);
        Scores.gameObject.SetActive(hasMathc);
        if (hasMathc) {
            // The opponent is the side of the match that is not this clan: when Clan1ID matches,
            // the clan2 fields are used, otherwise the clan1 fields.
            Clan2Name.text = (currentMatch.Clan1ID == element.ClanID)?currentMatch.clan2Name:currentMatch.clan1Name;
            Clan2Flag.sprite = Storage.Instance.GetLanguageIcon((currentMatch.Clan1ID == element.ClanID)?currentMatch.clan2Country:currentMatch.clan1Country);
            Scores.text = currentMatch.GetScores(element.ClanID);
        } else {
            // Without a match the opponent flag and scores are hidden, and only the name text
            // changes.
            string waitString = TextController.Instance.getText("Label_Wait", false);
            Clan2Name.text = waitString;
		}
	}
}
