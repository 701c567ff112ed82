/*
 * Header and page controls for the top rating window. RatingMember is a serializable row holding a
 * player's ID, name, level, trophies, league, clan and country. On enable, the window sets its
 * button captions and country icons and requests the trophy leaderboard; it redraws the header
 * whenever ServerController raises OnTopListUpdate. CurrentType picks what the header shows: types
 * 1 and 3 show trophies, and any other type shows level.
 */
using System;
using System.Collections.Generic;
using Kingdoms;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RatingMember
{
    public int ID;
    public string Name;
    public int Level;
    public int Throphies;
    public int LeagueID;
    public int ClanID;
    public string ClanName;
    public string CountryCode;
}

public class RatingTopWindow : MonoBehaviour
{	
	public List<RatingMember> TopThrophyList;    
	public List<RatingMember> TopLevelList;

    public Text PageLabel;
    public Text TopDescription;
    public Text ButtonText1;
    public Text ButtonText2;
    public Text ButtonText3;
    public Text ButtonText4;
    public Text PlayerRankTxt;
    public Text PlayerRank;
	public Text PlayerCurrentValueTxt;
	public Text PlayerCurrentValue;
	
    public Image CountyLevelIcon;
    public Image CountyThrophyIcon;
    public static RatingTopWindow Instance;
	
    public int CurrentRank;
    private int CurrentType;

    void Awake()
    {
        Instance = this;
        ServerController.OnTopListUpdate += UpdateHeader;
    }

    public void UpdateHeader()
    {
        // A type of 0, the default before any press, is turned into 1, so the header starts on
        // trophies.
        if (CurrentType == 0)
            CurrentType++;
        if (CurrentType == 1 || CurrentType == 3)
        {			
			PlayerCurrentValueTxt.text = TextController.Instance.getText("Label_Throphy");
			PlayerCurrentValue.text = Player.Glory.ToString();
        }
        else
        {
			PlayerCurrentValueTxt.text = TextController.Instance.getText("Label_Level");
			PlayerCurrentValue.text = Player.Level.ToString();
        }
		
		// Player current rang
        PlayerRank.text = (CurrentRank > 0 ? CurrentRank.ToString() : "-");
		
        string value = (CurrentType == 1 || CurrentType == 3) ? "Label_TopButton1" : "Label_TopButton2";
        TopDescription.text = TextController.Instance.getText(value);
    }

    void OnEnable()
    {
        // Buttons 1 and 3 share the first caption and buttons 2 and 4 the second, matching the
        // trophy and level types.
        ButtonText1.text = TextController.Instance.getText("Label_TopButton1");
        ButtonText2.text = TextController.Instance.getText("Label_TopButton2");
        ButtonText3.text = TextController.Instance.getText("Label_TopButton1");
        ButtonText4.text = TextController.Instance.getText("Label_TopButton2");
        Sprite s = Storage.Instance.GetCountryIcon(Player.CountryCode);
        CountyLevelIcon.sprite = s;
        CountyThrophyIcon.sprite = s;
        UpdateHeader();
        ServerController.Instance.GetTopLeaderboardByThrophy("ZZ");
    }

    /// <summary>
    /// PressTop changes the type and tells TopRatingList to switch, but does not redraw the header;
    /// the header follows the new type on the next OnTopListUpdate or enable.
    /// </summary>
    public void PressTop(int Number)
    {
        CurrentType = Number;
        SetPage(Number);
        TopRatingList.Instance.SwithcTopRequest(Number);
    }

    /// <summary>
    /// These only change the page label; CurrentType and the list stay as they were.
    /// </summary>
    public void PressTop2()
    {
        SetPage(2);
    }

    public void PressTop3()
    {
        SetPage(3);
    }

    public void PressTop4()
    {
        SetPage(4);
    }

    public void SetPage(int number)
    {
        // For example, 3 gives "3/4".
        PageLabel.text = "" + number + "/4";
    }

    public void Close()
    {
        Interface.Instance.CloseTopRating();
    }
}
