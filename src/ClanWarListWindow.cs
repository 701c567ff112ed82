/*
 * Drives the clan war list window by joining server events to the on-screen state. The window
 * subscribes to two ServerController events in Start and drops them in OnDestroy. Both events
 * rebuild the panels in UpdateWindow from ClanWarController and ClanController data. OnEnable asks
 * for fresh data. FixedUpdate then refreshes the countdown about once a second and asks the server
 * for the list again every 20 seconds while the player is in a clan. The computed TimeLeft is
 * shared with JoinClanWar, which shows it when joining is not open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarListWindow : MonoBehaviour
{
	public Text ClanWarPlace;

	public Text MyClanName;

	public Text EnemyClanName;

	public Text Timer;

	public Text Scores;

	public Text PhaseNumber;

	public Text PhaseFinishText;

	public Image MyClanIcon;

	public Image EnemyClanIcon;

	public GameObject JoinWarPanel;

	public ClanWarList WarList;

	public GameObject WarScoresPanel;

	public Color SelectColor;

	/// <summary>
	/// Size of the list requested from the server in FixedUpdate.
	/// </summary>
	const int TopCount = 30;

	float LastUpdate;

	private TimeSpan TimeLeft;

	private string TimerString;

	/// <summary>
	/// Time.time of the last countdown refresh. The check in FixedUpdate compares against it.
	/// </summary>
	float LastUpdateTime;

	/// <summary>
	/// Time.time of the last list request. It starts at 0, so the first request goes out after 20
	/// seconds of play time.
	/// </summary>
	float LastWarUpdate;

	public static ClanWarListWindow Instance;

	bool showTimer = true;

	void Awake()
	{
		Instance = this;
	}
     
	/// <summary>
	/// Asks the server for the last war reward only when one exists and its Rewarded flag is 0.
	/// Otherwise it only logs.
	/// </summary>
	public void GetReward()
	{
		LastReward last = ClanWarController.Instance.LastWarReward;
		if (last != null)
		{
			if (last.Rewarded == 0)
			{
				LogController.Log("GetReward Start", LogController.LogType.Info);
				ServerController.Instance.GetWarReward(last.RewardDynamicID);
			}
			else
			{
				LogController.Log("Already Rewarded", LogController.LogType.Info);
			}
		}
		else
		{
			LogController.Log("No reward", LogController.LogType.Info);
		}
	}

	public void ToWarMain()
	{
		LogController.Log("To Main Window", LogController.LogType.Info);
		Interface.Instance.OpenClanWarMain();
	}

	void Start()
	{
		ServerController.OnClanWarUpdate += UpdateWindow;
		ServerController.OnClanWarListUpdate += UpdateWindow;
	}

	void OnDestroy()
	{
		ServerController.OnClanWarUpdate -= UpdateWindow;
		ServerController.OnClanWarListUpdate -= UpdateWindow;
	}

	/// <summary>
	/// FixedUpdate runs each physics step, so elapsed Time.time is used to cut the label work down
	/// to about once a second.
	/// </summary>
	void FixedUpdate()
	{
		if ((Time.time - LastUpdateTime) > 1F)
		{
			LastUpdateTime = Time.time;
            
			// showTimer is set to true at the start and again in UpdateWindow, so the countdown
			// refreshes on every pass here.
			if (showTimer)
			{
				PhaseFinishText.gameObject.SetActive(true);
				UpdateTimer();
			}

			Timer.text = TimerString;
		}

		// The list is only polled while ClanID is positive. Each request resets the 20-second
		// window.
		if ((ClanController.Instance.ClanID > 0) && ((Time.time - LastWarUpdate) > 20F))
		{
			LastWarUpdate = Time.time;
			ServerController.Instance.ClanWarList(1, TopCount);
		}
	}

	/// <summary>
	/// Counts down to the next whole day of server time. For example, a server time of 3 days
	/// 22:30:00 gives a finish of 4.00:00:00, which leaves 01:30:00. The result is stored in
	/// TimerString and TimeLeft, and it is also returned.
	/// </summary>
	public string UpdateTimer()
	{
		TimeSpan TimeNow = MainController.GetTimeSpan(TimeController.ServerTime);
		TimeSpan finish = new TimeSpan(TimeNow.Days + 1, 0, 0, 0);

		TimeLeft = finish.Subtract(TimeNow);

		if (TimeLeft.TotalSeconds > 0)
		{
			TimerString = TimeLeft.Duration().ToString();
		}
		else
		{
			TimerString = "00:00:00";
		}

		return TimerString;
	}

	/// <summary>
	/// Only phase 1 starts a search. In any other phase the message shows the TimeLeft from the
	/// last UpdateTimer call.
	/// </summary>
	public void JoinClanWar()
	{
		if (ClanWarController.Instance.Phase == 1)
		{
			ServerController.Instance.SearchClanWar();
		}
		else
		{
			Interface.Instance.ShowMessageWindow(1, MutableString.Start.Add(TextController.Instance.getText("War_Stage.1", false)).Add(TimeLeft.Duration().ToString()).Build());
		}
		LogController.Log("Join Clan War", LogController.LogType.Info);
	}

	/// <summary>
	/// Each time the window opens it requests both the player's own war state and the list, so the
	/// handlers in UpdateWindow soon run with fresh data.
	/// </summary>
	void OnEnable()
	{
		RequestClanWarUpdate();
		ClanWarController.Instance.RequestListUpdate();
		ActivationCount++;
	}

	int ActivationCount;

	/// <summary>
	/// Does nothing without a clan, which is when ClanID is 0 or less.
	/// </summary>
	void RequestClanWarUpdate()
	{
		if (ClanController.Instance.ClanID > 0)
		{
			LastUpdate = Time.time;
			ServerController.Instance.ClanWarUpdate(ClanController.Instance.ClanID);
		}
	}

	/// <summary>
	/// Handles both server events. When a war is running and this clan has a match, it fills the
	/// clan names, flags and scores and makes the battle button active. With no match, or with no
	/// war at all, the button is disabled and the scores panel hidden. The join panel is shown only
	/// when no war is running.
	/// </summary>
	void UpdateWindow()
	{
		LogController.Log("Update Clan Wars", LogController.LogType.Info);
		bool DisplayAlert = false;

		LogController.Log("ClanWar Stage:" + ClanWarController.Instance.Phase, LogController.LogType.Info);
		if (ClanWarController.Instance.IsHasClanWarNow())
		{
			// M is null when no match in the current war includes this clan.
			ClanWarMatch M = ClanWarController.Instance.GetMatchWithClan(ClanController.Instance.ClanID);
			if (M == null)
			{
				ClanWarController.BattleButtonStatus = BattleButtonState.Disabled;
				WarScoresPanel.gameObject.SetActive(false);
			}
			else
			{
				int EnemyID = ClanWarController.Instance.GetEnemyID(M);
				ClanInfo EnemyClan = ClanWarController.Instance.GetClanWithID(EnemyID);
				if (ClanWarController.Instance.Clan1 != null)
				{
					MyClanName.text = ClanWarController.Instance.Clan1.GetClanName();
					Sprite spr = Storage.Instance.GetLanguageIcon(ClanController.Instance.CurrentClan.Country);

					LogController.Log("Country id" + ClanController.Instance.CurrentClan.Country, LogController.LogType.Info);
					MyClanIcon.sprite = spr;
				}
				if (EnemyClan != null)
				{
					EnemyClanName.text = EnemyClan.GetClanName();

					Sprite spr = Storage.Instance.GetLanguageIcon(EnemyClan.Country);
					EnemyClanIcon.sprite = spr;
				}
				WarScoresPanel.gameObject.SetActive(true);
				Scores.text = M.GetScores(ClanController.Instance.ClanID);
				ClanWarController.BattleButtonStatus = BattleButtonState.Active;
			}

			showTimer = true;
			UpdateTimer();
		}
		else
		{
			ClanWarController.BattleButtonStatus = BattleButtonState.Disabled;
			DisplayAlert = true;
			WarScoresPanel.SetActive(false);
		}

		Stage = ClanWarController.Instance.Phase;
		// Phase 2 picks the War_Stage.2 text. Every other phase falls back to War_Stage.1.
		PhaseFinishText.text = TextController.Instance.getText(Stage == 2 ? "War_Stage.2" : "War_Stage.1", false);

		JoinWarPanel.SetActive(DisplayAlert);
		TopListUpdate();
		// This runs last, so for a player in a clan, MyClanName ends up as ClanController's clan
		// name and replaces the Clan1 name set above.
		UpdateTopInfo();
	}

	/// <summary>
	/// True only in phase 1 while the last reward exists and has not been claimed, which is the
	/// same Rewarded == 0 check that GetReward uses.
	/// </summary>
	public bool IsRewardPanelActive()
	{
		if (ClanWarController.Instance.Phase == 1)
		{
			bool active = false;

			LastReward last = ClanWarController.Instance.LastWarReward;
			if (last != null)
			{
				if (last.Rewarded == 0)
				{
					active = true;
				}
			}

			return active;
		}
		return false;
	}

	public void UpdateTopInfo()
	{
		LogController.Log("Update Top Info", LogController.LogType.Info);
		if (ClanController.Instance.ClanID > 0)
		{
			MyClanName.text = ClanController.Instance.ClanName.ToString();
			PhaseNumber.text = ClanWarController.Instance.Phase.ToString();
		}
	}

	int Stage;

	public void Close()
	{
		Interface.Instance.CloseClanWarList();
	}

	private void TopListUpdate()
	{
		LogController.Log("Clan War Matches:" + ClanWarController.Instance.ClanWarMatchesCount(), LogController.LogType.Info);

		WarList.UpdateList();
	}
}
