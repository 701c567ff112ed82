/*
 * Shows the player's current league when the window is enabled: its reward, name, rating and icon,
 * and a division panel moved under that league's mark. OnEnable gathers this data from the player
 * and several controllers, and the buttons close the window or return to the single league window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AllLeaguesWindow : MonoBehaviour
{
    public Image LeagueIcon;

    public Text LeagueName;
    public Text LeagueReward;
    public Text Rating;

    public List<LeagueMark> MarkList = new List<LeagueMark>();

    public DivisionSelect DivisionPanel;

    private int CurrentLeague;
    void Start()
    {
	
	}
	
    void OnEnable()
    {
        // Refreshed on each enable, so the window reflects the player's league at the time it
        // opens.
        CurrentLeague = Player.LeagueID;
        //рассчитать награду
        LeagueReward reward = LeagueController.Instance.getRewardInfo(CurrentLeague, 1);// get league reward

        LeagueReward.text = reward.donate_currency.ToString();

        LeagueInfo info = BalanceController.Instance.GetLeagueInfo(Player.LeagueID);

        string LName = TextController.Instance.getText(info._Name);
        LeagueName.text = LName.ToUpper();
        Rating.text = "" + Player.Glory;

        // The player's league ID is split into a base league type and a division, which
        // SetDivisions uses to place and fill the panel.
        int type = LeagueController.GetBasicLeague(Player.LeagueID);
        int div = LeagueController.GetDivision(Player.LeagueID);

        SetDivisions(type, div);

        Sprite icon = Storage.Instance.GetLeagueIcon(Player.LeagueID);
        LeagueIcon.sprite = icon;
        LeagueIcon.SetNativeSize();
    }

    public void SetDivisions(int type, int div)
    {
        // The type counts from 1, so type 1 uses MarkList[0]; only the panel's x position is moved
        // to align it under the mark.
        int id = type - 1;
        LeagueMark Mark = MarkList[id];

        if(Mark != null)
        {
            Vector3 pos = DivisionPanel.transform.position;
            pos.x = Mark.transform.position.x;
            DivisionPanel.transform.position = pos;
        }

        DivisionPanel.SetDivision(div);
    }

    public void Close()
    {
        Interface.Instance.CloseLeagueAll();
    }

    /// <summary>
    /// Closes this window before opening the single league window.
    /// </summary>
    public void Back()
    {
        Interface.Instance.CloseLeagueAll();
        Interface.Instance.OpenLeagueWindow();
    }
}
