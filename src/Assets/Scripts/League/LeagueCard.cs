/*
 * One row of the league ranking list, filled from LeagueController's member at this row's Index.
 * The top three places get a place-specific background from LeagueTopList and a place icon; other
 * rows hide both.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class LeagueCard : ListElement
{
    public Text PlaceLabel;
    public Image PlaceIcon;
    public Text PlayerName;
    public Text Wins;
    public Text Losses;
    public Text Rating;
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
        // Index is zero-based and the shown place is one-based: Index 0 gives place 1 and
        // Place1Back.
        int actual_index = Index + 1;

		if (actual_index >= 1 && actual_index <=3 ) {
			
			if (actual_index == 1) {
				BackImage.sprite = LeagueTopList.Instance.Place1Back;
			} else if (actual_index == 2) {
				BackImage.sprite = LeagueTopList.Instance.Place2Back;
			} else if (actual_index == 3) {
				BackImage.sprite = LeagueTopList.Instance.Place3Back;
			}
			BackImage.gameObject.SetActive(true);
			
			Sprite sq = Storage.Instance.GetLeaguePlaceIcon(actual_index);
			if (sq != null)
			{
				PlaceIcon.sprite = sq;
			}
			PlaceIcon.gameObject.SetActive(true);
		} else {
			BackImage.gameObject.SetActive(false);
			PlaceIcon.gameObject.SetActive(false);
		}

        // Past the member count, the name and scores keep whatever the row showed before, while
        // the place label is still updated.
        if (Index < LeagueController.Instance.GetMemberCount())
        {
            Member member = LeagueController.Instance.getMember(Index);
            PlayerName.text = member.GetName();
            Rating.text = "" + member.Glory;
            Wins.text = "" + member.Wins;
            Losses.text = "" + member.Losses;
        }
        
        PlaceLabel.text = "" + (actual_index);
    }
}
