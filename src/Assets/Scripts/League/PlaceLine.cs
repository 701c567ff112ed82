/*
 * One row of the reward table: the place number, a place icon for the top three, and the donate
 * and provision reward that place earns in the player's current league.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class PlaceLine : MonoBehaviour
{
    public Text PlaceLabel;
    public Image PlaceIcon;
    public Text GoldLabel;
    public Text CrystalLabel;
    
    // Use this for initialization
    void Start()
    {

    }

    public void SetPlace(int place)
    {
		if (place >= 1 && place <= 3) {
			Sprite sq = Storage.Instance.GetLeaguePlaceIcon(place);
			if (sq != null)
			{
				PlaceIcon.sprite = sq;
				PlaceIcon.SetNativeSize();
			}
			PlaceIcon.gameObject.SetActive(true);
		} else {
			PlaceIcon.gameObject.SetActive(false);
		}
		
        PlaceLabel.text = "" + place;
        int league_id = Player.LeagueID;
        LeagueInfo info = BalanceController.Instance.GetLeagueInfo(league_id);
        // If the league info is missing, the reward labels keep their previous text.
        if (info != null)
        {
            // Places 1 to 3 have their own reward fields in LeagueInfo; any other place, for
            // example 5, shows the shared PlaceOther values.
            if (place == 1)
            {
                GoldLabel.text = "" + info.Place1Donate;
                CrystalLabel.text = "" + info.Place1Provision;
            }
            else if (place == 2)
            {
                GoldLabel.text = "" + info.Place2Donate;
                CrystalLabel.text = "" + info.Place2Provision;
            }
            else if (place == 3)
            {
                GoldLabel.text = "" + info.Place3Donate;
                CrystalLabel.text = "" + info.Place3Provision;
            }
            else
            {
                GoldLabel.text = "" + info.PlaceOtherDonate;
                CrystalLabel.text = "" + info.PlaceOtherProvision;
            }
        }
    }
}
