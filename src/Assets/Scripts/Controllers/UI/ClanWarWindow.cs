/*
 * Drives the clan war screen. On enable it requests the fight list and, five seconds later, a war
 * update for the player's clan; FixedUpdate repeats that update once more than 20 seconds have
 * passed since the last one. The server events OnClanWarUpdate and OnClanWarListUpdate call
 * UpdateWindow and TopListUpdate. These read ClanWarController to fill the score header, the
 * progress bars, the two member lists and the battle button. StartBattle checks the ready army and
 * the completed fight count before asking the server for a fight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarWindow : MonoBehaviour {
	public Text MyClanName;
	public Text EnemyClanName;
	public Text Scores;
	public Image MyClanIcon;
	public Image EnemyClanIcon;
	public Image Progress1;
	public Image Progress2;
    public ClanMembersList WarList;
    public ClanMembersList WarList2;
    public Color SelectColor;
    const int TopCount = 30;
    public static ClanWarWindow Instance;
	public GameObject BattleButton;

	/// <summary>
	/// Starts at 0, so the first periodic request fires once Time.time exceeds 20.
	/// </summary>
	float LastUpdate;

	// Use this for initialization
	void Awake()
	{
		Instance = this;
	}

	public void SetProgress1(float value)
	{
		Progress1.fillAmount = value;
	}

	public void SetProgress2(float value)
	{
		Progress2.fillAmount = value;
	}
	void FixedUpdate()
	{
		// Only runs while the component is enabled, so the timer pauses when the window is off.
		if (Time.time - LastUpdate > 20) {
			LastUpdate = Time.time;
			RequestUpdate();
		}
	}

    /// <summary>
    /// The handlers are attached once in Start and are called even while the window is inactive.
    /// TopListUpdate checks activeInHierarchy, but UpdateWindow does not.
    /// </summary>
    void Start()
    {
		ServerController.OnClanWarUpdate += UpdateWindow;
        ServerController.OnClanWarListUpdate += TopListUpdate;
        
	}
	void RequestUpdate()
	{
		// Without a clan (ClanID 0 or less) nothing is sent, and LastUpdate is not reset here.
		if (ClanController.Instance.ClanID > 0) {
			// Resetting the timer here delays the next periodic request by 20 seconds after any
			// request, including the delayed one from OnEnable.
			LastUpdate = Time.time;
			ServerController.Instance.ClanWarUpdate(ClanController.Instance.ClanID);
		}
	}

	void OnEnable()
    {
		RequestClansUpdate();
		// Invoke looks the method up by its name string, so renaming RequestUpdate stops this call
		// without a compile error.
		Invoke("RequestUpdate", 5f);
	}

	void RequestClansUpdate()
	{
		ServerController.Instance.ClanWarFightList();
	}
	void UpdateWindow()
    {
        LogController.Log("Update Clan 1 List");
		UpdateTopInfo();
		TopListUpdate();
		BattleButton.SetActive(ClanWarController.Instance.IsFightsAvaliable());	
    }
	public void UpdateTopInfo()
	{
		ClanWarMatch match = ClanWarController.Instance.GetMatchWithClan(ClanController.Instance.ClanID);
		if(match != null)
		{
			int enemyID = ClanWarController.Instance.GetEnemyID(match);
			ClanInfo opponentInfo = ClanWarController.Instance.Clan2;
			// The name and flag come from ClanController, but they are only set when
			// ClanWarController.Clan1 is present.
			if (ClanWarController.Instance.Clan1 != null) {
				MyClanName.text = ClanController.Instance.ClanName;
				Sprite myFlag = Storage.Instance.GetLanguageIcon(ClanController.Instance.CurrentClan.Country);
				MyClanIcon.sprite = myFlag;
			}
			if(opponentInfo!=null)
			{
				EnemyClanName.text = opponentInfo.GetClanName();
				Sprite flag = Storage.Instance.GetLanguageIcon(ClanWarController.Instance.Clan2.Country);
				EnemyClanIcon.sprite = flag;
			}
			int[] CScores = match.GetScoresInt(ClanController.Instance.ClanID);
			Scores.text = string.Empty+CScores[0]+":"+CScores[1];
			// A float total makes the divisions below fractional. Scores 3 and 1 give a total of 4
			// and bars of 0.75 and 0.25; at 0:0 both bars stay at 0.5.
			float TotalPoints = CScores[0]+CScores[1];
			float crit1 = 0.5f;
			float crit2 = 0.5f;
			if(TotalPoints>0)
			{
				crit1 = (CScores[0]/TotalPoints);
				crit2 = (CScores[1]/TotalPoints);
			}
			SetProgress1(crit1);
			SetProgress2(crit2);
		}
	}
    void TopListUpdate()
    {
        // Skipped while the window is hidden; the lists refresh on the next event received while
        // it is shown.
        if(gameObject.activeInHierarchy){
        WarList.UpdateList(ClanController.Instance.ClanID);
        // WarList2's count comes from Clan2MemberList, because its ID differs from the player's
        // clan, so FillEnemyList runs before that list updates.
        ClanWarController.Instance.FillEnemyList();
        if(ClanWarController.Instance.Clan2!=null)
        {
            int ID = ClanWarController.Instance.Clan2.ClanID;
            WarList2.UpdateList(ID);

        }
        }
    }

	public void StartBattle()
	{
        LogController.Log("Press Start Battle");
		int armyCost = Player.Instance.GetReadyArmyCost ();
		// A ready army cost of 0 or less shows the difficult-quest message instead of searching.
		if(armyCost>0)
		{	
            // When the check returns false, a "Battles_Completed" message window is shown and no
            // search is sent.
            if(ClanWarController.Instance.CheckCompleteFightCount())
            {
			    ServerController.Instance.SearchClanWarFight();
            }else
            {
                WarningWindow messageWindow = Interface.Instance.GetMessageWindow(1);
                messageWindow.ResetSize();
                messageWindow.SetText("Battles_Completed");
                Interface.Instance.ShowMessageWindow(messageWindow);
            }
		}else
		{
		string message = TextController.Instance.getText("msg.difficult_quest");
		Interface.Instance.ShowMessageWindow (1,message);
		Debug.Log("You need to hire army to start quest");
		}
	}

	public void Close()
	{
		Interface.Instance.CloseClanWarMain();
	}
    public void ToClanWarList()
	{
		Interface.Instance.OpenClanWarList();
	}
}
