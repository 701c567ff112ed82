/*
 * Runs the clan screen by switching among three sibling panels (a single clan, the clan statistics
 * list and clan search) and filling the clan panel from ClanController data. On enable it shows
 * the player's clan when ClanID is above zero and the statistics list otherwise. OpenClan first
 * reshapes the member list around the clan-war reward panel, then UpdateWindow sets buttons and
 * labels. UpdateWindow also runs from ServerController.OnClanUpdate, and the list refresh runs
 * from ClanController.OnTopListUpdate. Join, Leave and GetReward check conditions locally before
 * handing the action to ServerController or a message window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWindow : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Awake, so it is already set when OnEnable first runs and when other objects look
    /// it up.
    /// </summary>
    public static ClanWindow Instance;

    [SerializeField] private string[] ActiveTags = new string[] { "ScrollArea", "AdminButtons"}; 

	public GameObject ClanWindowHolder;
	public GameObject ClanListWindowHolder;
    public GameObject ClanSearchHolder;
	
	public Image ClanIcon;
	public Text TotalPointLabel;
	public Text MembersLabel;
	public Text JoinTypeLabel;
	public Text MinLevelLabel;
	public Text DecriptionLabel;

	public ClanListWindow clanListWindow;
    public ClanTopList ClanMembersList;
	
	public Text ClanName;
	public Text NormalTitle;
	public Text TitleLabel;

	public GameObject EditButton;
	public GameObject LeaveButton;
	public GameObject JoinButton;
	public GameObject CreateButton;
	public GameObject RequestButton;
	public GameObject ClosedButton;
	
	public Sprite Place1Back;
	public Sprite Place2Back;
	public Sprite Place3Back;
	
	public Color MyClan;
	public Color OtherClan;

    public GameObject CenterPanel;
    public GameObject MaskPanel;

    public GameObject RewardPanel;
    public RectTransform MaskNormalRect;
    public RectTransform MaskRewardRect;

    public Text GoldRewardLabel;
    public Text ProvisionRewardLabel;

    /// <summary>
    /// Local positions of CenterPanel for the two layouts. The reward layout sits 47.55 units lower
    /// (-67.25 against -19.7) to make room for RewardPanel.
    /// </summary>
    private Vector3 CenterPosNormal = new Vector3(0, -19.7f, 0);
    private Vector3 CenterPosReward = new Vector3(0, -67.25f, 0);




    void Awake(){Instance = this;}

	// Use this for initialization
	void Start () 
	{
		// Subscribed once in Start rather than in OnEnable, so both handlers stay attached while
		// the window is disabled.
		ClanController.OnTopListUpdate += TopListUpdate;
        ServerController.OnClanUpdate += UpdateWindow;
	}

	void OnEnable()
	{
		// A ClanID of zero or below means the player has no clan. In that case the statistics list
		// is shown instead of a clan panel.
		if(ClanController.Instance.ClanID > 0)
		{
			ServerController.Instance.GetClanMembers(ClanController.Instance.ClanID);
			OpenClan();
		}else{
			OpenStatistics();
		}
	}

    /// <summary>
    /// Picks the member-list layout. The mask's height and anchored position are copied from one of
    /// two template rects. The list's top offset is set before ResetList so the reset uses the new
    /// offset.
    /// </summary>
    private void SetListPosition(bool available)
    {
        if (available == false)
        {
            RewardPanel.SetActive(false);
            CenterPanel.transform.localPosition = CenterPosNormal;

            MaskPanel.GetComponent<RectTransform>().SetHeight(MaskNormalRect.GetHeight());
            MaskPanel.GetComponent<RectTransform>().anchoredPosition = MaskNormalRect.anchoredPosition;

            ClanMembersList.ListTopDefaut = Vector3.zero;
            ClanMembersList.ResetList();
        }
        else
        {
            RewardPanel.SetActive(true);
            CenterPanel.transform.localPosition = CenterPosReward;

            MaskPanel.GetComponent<RectTransform>().SetHeight(MaskRewardRect.GetHeight());
            MaskPanel.GetComponent<RectTransform>().anchoredPosition = MaskRewardRect.anchoredPosition;

            ClanMembersList.ListTopDefaut = new Vector3(0, -19, 0);
            ClanMembersList.ResetList();

            // When no last war reward exists, the gold and provision labels keep whatever text
            // they held before.
            if (ClanWarController.Instance.LastWarReward != null)
            {
                int rewardStaticID = ClanWarController.Instance.LastWarReward.RewardStaticID;
                RewardInfo info = BalanceController.Instance.getRewardInfo(rewardStaticID);

                GoldRewardLabel.text = info.Gold.ToString();
                ProvisionRewardLabel.text = info.Crystals.ToString();
            }      
        }
    }

	public void Close()
	{
		Interface.Instance.CloseClanWindow();
	}

	public void Edit()
	{
		Interface.Instance.OpenClanEditWindow();
		Interface.Instance.CloseClanWindow();
	}

	public void Leave()
	{
		// Does nothing for a player without a clan.
		if(ClanController.Instance.ClanID > 0)
		{
			ClanInfo ci = ClanController.Instance.getCurrentClan();
            string error = string.Empty;

            if (ClanController.Instance.CanLeaveClan(ci, out error))
            {
                // Only shows the confirmation window of kind 9 with the leave text. No leave
                // request is sent from this method.
                var msg = Interface.Instance.GetMessageWindow(9);
                msg.SetText(TextController.Instance.getText("Confirm_Leave"));

                Interface.Instance.ShowMessageWindow(msg);
            }
            else
            {
                // The error returned by CanLeaveClan is a text key, translated before it is shown.
                Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText(error));
            }
        }
	}

	public void Request()
	{
		LogController.Log("Send request");
	}

	/// <summary>
	/// Hides the clan and search panels so only the statistics list is visible.
	/// </summary>
	public void OpenStatistics()
    {
        ClanWindowHolder.SetActive (false);
		MainPanel.Instance.WindowTitle.text = TextController.Instance.getText ("Label_Statistics");
		ClanListWindowHolder.SetActive (true);
        ClanSearchHolder.SetActive(false);
		clanListWindow.Open ();
	}

    public void OpenClanSearch()
    {
        ClanWindowHolder.SetActive(false);
        ClanListWindowHolder.SetActive(false);
        MainPanel.Instance.WindowTitle.text = TextController.Instance.getText("Clan_Search");
        ClanSearchHolder.SetActive(true);
        ClanSearchWindow.Instance.Get.Open();
    }

    public void OpenClan()
	{
        int id;
        // Only the boolean result chooses the layout. The reward id returned through id is ignored
        // here.
        SetListPosition(ClanWarController.Instance.IsRewardReady(out id));

        MainPanel.Instance.WindowTitle.text = TextController.Instance.getText ("Label_Clan");
		ClanWindowHolder.SetActive (true);
		ClanListWindowHolder.SetActive (false);
        ClanSearchHolder.SetActive(false);

		UpdateWindow ();
	}

	/// <summary>
	/// Forces MyClan view mode before UpdateWindow, so the non-preview branch is taken. OpenClan,
	/// by contrast, keeps whatever view mode is current.
	/// </summary>
	public void OpenMyClan()
	{
		MainPanel.Instance.WindowTitle.text = TextController.Instance.getText ("My_Clan");
		ClanWindowHolder.SetActive (true);
		ClanListWindowHolder.SetActive (false);
        ClanSearchHolder.SetActive(false);
        ClanController.Instance.SetVievMode (ClanViewType.MyClan);

		if (ClanController.Instance.ClanID > 0) {
			ServerController.Instance.GetClanMembers (ClanController.Instance.ClanID);
		}
		UpdateWindow ();
	}

	public void OpenClanEditor()
	{
		Close ();
		Interface.Instance.OpenClanEditWindow ();
	}

	void OnServerUpdate()
	{
		// Skips the refresh while the window or any parent is inactive.
		if(gameObject.activeInHierarchy)
		{
			UpdateWindow();
		}
	}

	public void UpdateWindow()
	{
		// Starts from the player's own clan. Preview mode replaces it with PreviewClan, and later
		// null checks depend on which one was chosen.
		ClanInfo clan = ClanController.Instance.getCurrentClan ();

		if (ClanController.Instance.ViewMode == ClanViewType.Preview) 
		{

            clan = ClanController.Instance.PreviewClan;
            EditButton.SetActive(false);
			LeaveButton.SetActive(false);
			CreateButton.SetActive(false);
			NormalTitle.gameObject.SetActive(false);
			TitleLabel.gameObject.SetActive (true);
			ClanName.gameObject.SetActive (true);
			ClanIcon.sprite = Storage.Instance.GetLanguageIcon(clan.Country);

			// A clanless player sees exactly one of the three join buttons, matching the join
			// type. For a player already in a clan, these buttons are left untouched.
			if(ClanController.Instance.ClanID <= 0)
			{
                JoinType joinType = clan.GetJoinType();

                JoinButton.SetActive(joinType == JoinType.Open);
                RequestButton.SetActive (joinType == JoinType.Invitations);
                ClosedButton.SetActive(joinType == JoinType.Closed);
            }


		} 
		else 
		{
			JoinButton.SetActive(false);
			RequestButton.SetActive (false);
            ClosedButton.SetActive(false);

            if (ClanController.Instance.ClanID > 0) 
			{
				ClanIcon.sprite = Storage.Instance.GetLanguageIcon(clan.Country);
				NormalTitle.gameObject.SetActive (false);
				TitleLabel.gameObject.SetActive (true);
				ClanName.gameObject.SetActive (true);
				LeaveButton.SetActive(true);
				CreateButton.SetActive(false);
				// The edit button appears only when the player's rank is 4.
				EditButton.SetActive (ClanController.CurrentRank == 4);
			} 
			else 
			{
				NormalTitle.gameObject.SetActive (true);
				TitleLabel.gameObject.SetActive (false);
				ClanName.gameObject.SetActive (false);
				EditButton.SetActive(false);
				LeaveButton.SetActive(false);
				CreateButton.SetActive(true);

			}
		}

		// With no clan, every label below keeps its previous text.
		if (clan != null) 
        {
			ClanLevelInfo cli = BalanceController.Instance.GetClanLevel (clan.Level);
			DecriptionLabel.text = TextController.Instance.getText (clan.Description, DecriptionLabel);
			string clanTitle = TextController.Instance.getText ("Label_Clan");
			TitleLabel.text = clanTitle + ": ";
			ClanName.text = clan.Name;
			ClanName.color = ClanController.Instance.ViewMode == ClanViewType.MyClan ? MyClan : OtherClan;
			// Total points come from the controller's member glory sum, not from a field of the
			// displayed clan.
			TotalPointLabel.text = ClanController.Instance.GetMembersGlory ().ToString ();
			MinLevelLabel.text = clan.MinLevel.ToString ();
			JoinTypeLabel.text = ClanController.Instance.GetTypeText (clan.GetJoinType ());
			// For example, 12 members with max_members of 30 for the clan's level gives "12/30". A
			// ClanID of zero or below leaves the label empty.
			MembersLabel.text = clan.ClanID > 0 ? MutableString.Start.Add (clan.MembersCount).Add ("/").Add (cli.max_members).Build () : string.Empty;
		}
	}

	public void Join()
	{
		// Joining is allowed only while previewing another clan and only when the player has no
		// clan.
		if (ClanController.Instance.ViewMode == ClanViewType.Preview && ClanController.Instance.ClanID <= 0) 
		{
			ClanInfo clan = ClanController.Instance.PreviewClan;
            string error = string.Empty;

            if (ClanController.Instance.CanJoinThisClan(clan, out error))
            {
                ServerController.Instance.ClanJoin(clan.ClanID);
            }
            else
            {
                // As in Leave, the error is a text key that is translated for display.
                Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText(error));
            }


		}
	}

	void TopListUpdate()
	{
		clanListWindow.UpdateList ();
	}

    public void PressCollect()
    {
        Debug.Log("Press Collect");

        GetReward();
    }


    public void GetReward()
    {
        int id;

        // Claims the reward by its dynamic ID only when IsRewardReady reports it is ready.
        // Otherwise the returned id is logged.
        if (ClanWarController.Instance.IsRewardReady(out id))
        {
            LastReward reward = ClanWarController.Instance.LastWarReward;
            ServerController.Instance.GetWarReward(reward.RewardDynamicID);
        }
        else
        {
            Debug.Log("Reward not available:" + id);
        }

        // Returns to the normal layout whatever the outcome, hiding the reward panel and shifting
        // the list back up.
        SetListPosition(false);
    }

}
