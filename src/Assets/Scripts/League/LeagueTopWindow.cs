/*
 * The main tournament window: it keeps the battles-left count and league timer current, and
 * chooses between the search button and a status text based on the tournament state. UpdateWindow
 * runs on enable and on every OnLeagueUpdate while the window is active. OnDisable removes the
 * handler, so a hidden window is not updated. PressInfo and PressAllLeagues close this window
 * before opening the other one.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class LeagueTopWindow : MonoBehaviour
{
    public GameObject SearchButton;
    public GameObject BottomGlow;
    public Text TournamentStatus;
    public Text BattlesLabel;
    public Text TimerLabel;
    float LastUpdateTime;

    void OnEnable()
    {
        UpdateWindow();
        LeagueController.OnLeagueUpdate += UpdateWindow;
    }

    void OnDisable()
    {
        LeagueController.OnLeagueUpdate -= UpdateWindow;
    }

    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        // The labels refresh about once a second; LastUpdateTime starts at 0, so the first refresh
        // comes once Time.time passes 1.
        if (Time.time - LastUpdateTime > 1f) {
            LastUpdateTime = Time.time;
			
			int battles= LeagueController.Instance.GetBattlesLeft();
			BattlesLabel.text = "" + battles;
			
			int timer_end = LeagueController.Instance.GetLeagueTimer();
            TimerLabel.text = "" + MainController.SecondsToTimer(timer_end, true);
		}
	}

    void UpdateWindow()
    {
        // State 2 with battles left shows only the search button. State 2 with none left hides the
        // button and shows the "LeagueState.2" text with the glow.
        if (LeagueController.TournamentState == 2)
        {
            if (LeagueController.Instance.GetBattlesLeft() > 0)
            {
                BottomGlow.SetActive(false);
                TournamentStatus.gameObject.SetActive(false);
                SearchButton.SetActive(true);
            }
            else
            {
                SearchButton.SetActive(false);
                BottomGlow.SetActive(true);
                TournamentStatus.text = TextController.Instance.getText("LeagueState.2");
                TournamentStatus.gameObject.SetActive(true);
            }
        }
        else
        {
            if (LeagueController.TournamentState == 1)
            {
                TournamentStatus.text = TextController.Instance.getText("LeagueState.1");
                TournamentStatus.gameObject.SetActive(true);
                BottomGlow.SetActive(true);
            }
            // For any state other than 1 and 2, only the search button is hidden; the status text
            // and glow keep their last visibility.
            SearchButton.SetActive(false);
        }
        LeagueInfo info = BalanceController.Instance.GetLeagueInfo(Player.LeagueID);
        if (info != null)
        {
            MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(info._Name);
        }
    }

    public void PressRank()
    {

    }

    public void PressInfo()
    {
        Close();
        Interface.Instance.OpenLeagueAnnounce();
    }

    public void PressAllLeagues()
    {
        Close();
        Interface.Instance.OpenLeagueAll();
    }

    public void PressBattle()
    {
        ServerController.Instance.SearchLeagueFight();
    }

    public void Close()
    {
        Interface.Instance.CloseLeagueWindow();
    }
}
