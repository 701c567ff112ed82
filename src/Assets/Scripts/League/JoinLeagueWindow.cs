/*
 * Shows the player's league before joining a tournament: the league name, which also becomes the
 * main panel title, glory, defence points against the requirement, the league icon, and the
 * defence army in a fixed set of slots. Everything is refreshed on every enable. JoinTournament
 * sends the join request and closes the window right away, without waiting for a reply.
 */
using System.Collections.Generic;
using UnityEngine;
using Kingdoms;
using UnityEngine.UI;

public class JoinLeagueWindow : MonoBehaviour
{
    public Text LeagueName;
    public Text Glory;
    public Text DefPoints;
    public RecordCircle Record1;
    public RecordCircle Record2;
    public RecordCircle Record3;
    public Image LeagueIcon;
    public List<ArmySlot> DefUnitList = new List<ArmySlot>();

    void OnEnable()
    {
        UpdateInfo();
    }

    void UpdateInfo()
    {
        LeagueInfo info = BalanceController.Instance.GetLeagueInfo(Player.LeagueID);
        if (info != null)
        {
            string LeagueText = TextController.Instance.getText(info._Name);
            MainPanel.Instance.WindowTitle.text = LeagueText;
            LeagueName.text = LeagueText;
        }

        Glory.text = "" + Player.Glory;
        
        int cur_power = LeagueController.Instance.GetTournamentDefPoints();
        // Reads as current over required; for example, 120 and 300 give "120/300".
        DefPoints.text = "" + cur_power + "/"+Player.Def_TournamentPoints;

		Sprite icon = Storage.Instance.GetLeagueIcon(Player.LeagueID);
		if (icon != null)
		{
			LeagueIcon.sprite = icon;
			LeagueIcon.SetNativeSize();
		}
	
        UpdateArmyList();
    }

    void UpdateArmyList()
    {
        Player.Instance.CalculateDefUnits();
        List<Player.UnitMainInfo> main_units = Player.Instance.DefSortedList;
        int i = 0;
        // Slots are filled in order from the sorted list. With 5 slots and 3 units, slots 3 and 4
        // are hidden, and units beyond the slot count are not shown.
        foreach (ArmySlot army in DefUnitList)
        {
            if (i < main_units.Count)
            {
                Player.UnitMainInfo unit = main_units[i];
                army.Ini(unit.UnitID, unit.Count, unit.Level);
                army.gameObject.SetActive(true);
            }
            else
            {
                army.gameObject.SetActive(false);
            }
            i++;
        }
    }

    public void Close()
    {
        Interface.Instance.CloseLeagueJoin();
    }

    public void Back()
    {
        Interface.Instance.CloseLeagueJoin();
    }

    public void JoinTournament()
    {
        ServerController.Instance.JoinTournament();
        Close();
    }
}
