/*
 * Fills one row of the clan member list from the ClanController member at this element's Index:
 * place, rank icon, league icon, name, glory, last wins, level and country flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanCard : ListElement {
public Text PlaceLabel;
public Text PlayerName;
public Text Total;
public Text LastWar;
public Text Glory;
public Text LeagueRank;
public Image ClanRank;
public Image ClanLanguage;
public ClanMember CurrentMember;
public Image LeagueIcon;

void Start () {
	
}

void Update () {
	
}

public override void UpdateInfo()
{
	// Index is zero-based, so the first row shows place 1.
	int currentPlace = Index + 1;
	PlaceLabel.text = string.Empty + currentPlace;
	ClanMember member = ClanController.Instance.getMember (Index);
	CurrentMember = member;
	// Rank is one-based, so rank 1 uses the first icon.
	ClanRank.sprite = Storage.Instance.ClanMemberIcons [member.Rank - 1];
	ClanRank.SetNativeSize();
	LeagueIcon.sprite = Storage.Instance.GetLeagueIconMini (member.CurrentProfile.LeagueID);
	PlayerName.text = member.GetName ();
	Glory.text = string.Empty+member.Glory;
	LastWar.text = string.Empty+member.LastWins;
	Total.text = string.Empty+member.CurrentProfile.Level;
	
	//set country icon
	string temp = member.CurrentProfile.CountryCode;
	string code = member.CurrentProfile.CountryCode;
	
	Sprite countryIcon = Storage.Instance.GetCountryIcon (code.ToUpper ());
	// When no flag exists for the code, the previous sprite stays.
	if (countryIcon != null) {
		ClanLanguage.sprite = countryIcon;
	}
}
}
