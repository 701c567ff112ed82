/*
 * One row of the player rating list. It sets only the place label and, for places 1 to 3, the
 * place background from RatingTopList and the place icon, hiding both for lower places. Index is
 * zero-based, so Index 0 is shown as place 1.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class RatingCard : ListElement
{
    public Text PlaceLabel;
    public Image PlaceIcon;
    public Image AllyIcon;
    public Text PlayerName;
    public Text AllyName;
    public Text Level;
    public Text Kills;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void UpdateInfo()
    {
        int actual_index = Index + 1;
		if (actual_index >= 1 && actual_index <=3 ) {
			
			if (actual_index == 1) {
				BackImage.sprite = RatingTopList.Instance.Place1Back;
			} else if (actual_index == 2) {
				BackImage.sprite = RatingTopList.Instance.Place2Back;
			} else if (actual_index == 3) {
				BackImage.sprite = RatingTopList.Instance.Place3Back;
			}
			BackImage.gameObject.SetActive(true);
			
			Sprite sq = Storage.Instance.GetLeaguePlaceIcon(actual_index);
			// When no icon is found, the previous sprite stays but the icon is still shown.
			if (sq != null)
			{
				PlaceIcon.sprite = sq;
			}
			PlaceIcon.gameObject.SetActive(true);
		} else {
			BackImage.gameObject.SetActive(false);
			PlaceIcon.gameObject.SetActive(false);
		}
		
        PlaceLabel.text = "" + (actual_index);
    }
}
