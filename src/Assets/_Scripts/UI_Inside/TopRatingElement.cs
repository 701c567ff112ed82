/*
 * Fills one row of the top-players list from a RatingMember, or only hides the row when isActive
 * is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopRatingElement : GroupElement {

    public Image Back;
    public Text Rank;
    public Text Name;
    public Text Level;
    public Text Throphy;
    public Text ClanName;
    
    private RatingMember CurrentMember;
    public Image LeagueIcon;
    public Image CountryIcon;

    public void Ini(int Index, RatingMember info, bool isActive)
    {
        if (isActive)
        {
            Level.text = info.Level.ToString();
            Throphy.text = info.Throphies.ToString();
            // A missing name is replaced on the RatingMember itself with "Player " plus its ID, so
            // later readers of that object see it too.
            if (info.Name == null)
            {
                info.Name = "Player " + info.ID;
            }
            Name.text = info.Name;
            // Index is zero-based, and the rank shown is one higher.
            Rank.text = (Index + 1).ToString();
            ClanName.text = info.ClanName;
            LeagueIcon.sprite = Storage.Instance.GetLeagueIconMini(info.LeagueID);
            CountryIcon.sprite = Storage.Instance.GetCountryIcon(info.CountryCode);
            CurrentMember = info;
        }
        gameObject.SetActive(isActive);
    }

    public override void UpdateInfo()
    {

    }
}
