/*
 * Keeps the client-side state of the player's clan and of any clan being viewed. It copies the
 * dictionaries that OnlineBuffer fills from the server into lists sorted for display, plus
 * id-keyed dictionaries for lookup, and then raises static Action events so UI windows can redraw.
 * Start subscribes to ServerController events, and each event rebuilds its list from scratch.
 * UpdateMyClanInfo caches the current clan's fields and sets the static Joined flag. The class
 * also answers permission checks using the static CurrentRank, rate-limits repeated requests and
 * invites, and filters duplicate invites and join requests before they reach chat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanController : MonoBehaviour
{
	/// <summary>
	/// Set only by the first instance to run Awake; later instances leave it unchanged.
	/// </summary>
	public static ClanController Instance;
	/// <summary>
	/// Rank code of the local player, using the scale noted in CanPromote (1 member up to 4
	/// leader); every Can* check compares against it.
	/// </summary>
	public static int CurrentRank = 1;
	/// <summary>
	/// Number of real join types; ClanSearchWindow adds one extra row for "All".
	/// </summary>
	public static int JoinTypesCount = 3;

	/// <summary>
	/// Sorted by profile level for display. LoadMembers replaces both collections with new objects,
	/// so references held elsewhere go stale after each reload.
	/// </summary>
	public List<ClanMember> MemberList = new List<ClanMember>();
	public Dictionary<int, ClanMember> MemberHash = new Dictionary<int, ClanMember>();

	public List<ClanInfo> SearchResult = new List<ClanInfo>();
	public Dictionary<int, ClanInfo> SearchResultHash = new Dictionary<int, ClanInfo>();

	public List<ClanInfo> StatisticsResult = new List<ClanInfo>();
	public Dictionary<int, ClanInfo> ClanListHash = new Dictionary<int, ClanInfo>();

	public List<ClanInvite> InviteList = new List<ClanInvite>();
	public Dictionary<int, ClanInvite> InviteHash = new Dictionary<int, ClanInvite>();

	public List<ClanRequest> RequestList = new List<ClanRequest>();
	public Dictionary<int, ClanRequest> RequestHash = new Dictionary<int, ClanRequest>();
	/// <summary>
	/// User ids that already had a request accepted into RequestList; blocks a second request from
	/// the same user until CleanRequests runs.
	/// </summary>
	public List<int> RequestUserStory = new List<int>();

	/// <summary>
	/// User ids whose join requests AddRequest ignores; CleanRequests does not clear this list.
	/// </summary>
	public List<int> DeclineList = new List<int>();

	private ClanMemberComparer CompareClanMember = new ClanMemberComparer();
	private ClanComparer CompareClan = new ClanComparer();

	/// <summary>
	/// Maps a clan id (requests) or a user id (invites) to the TimeController.ServerTime of the
	/// last send; read by the FitsSame*Rate checks.
	/// </summary>
	public Dictionary<int, int> ClanRequestsTimeStamps = new Dictionary<int, int>();
	public Dictionary<int, int> ClanInviteTimeStamps = new Dictionary<int, int>();
	/// <summary>
	/// Derived in UpdateMyClanInfo: true exactly when the stored ClanID is above 0.
	/// </summary>
	public static bool Joined;

	String ClanDescription = String.Empty;

	private int max_members = 50;
	private int points = 0;
	private int next_points = 0;
	private int clan_id = 0;
	private int join_type = 0;

	private int countryID = 0;

	private int minGlory = 0;
	private int level = 0;
	private int exp = 0;
	private int total_glory = 0;
	String status = String.Empty;
	String clan_name = String.Empty;

	public int IncomeHourGold = 0;
	public int IncomeHourCrystal = 0;
	//additional stuff
	public int RegionsCount = 0;
	//------
	public ClanInfo CurrentClan;
	public ClanInfo PreviewClan;

	public static Action OnMembersUpdate;
	public static Action OnTopListUpdate;
	public static Action OnSearchUpdate;
	public static Action OnClanProfileLoaded;

	public ClanViewType ViewMode;
	
	/// <summary>
	/// Seeding with an empty ClanInfo keeps CurrentClan non-null and leaves Joined false (ClanID 0)
	/// until real server data arrives.
	/// </summary>
	void Awake()
	{
		if(Instance==null)
		{
			Instance = this;
			ClanInfo info = new ClanInfo();
			UpdateMyClanInfo(info);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Loads whatever the buffer already holds before subscribing, so later updates only need
		// to rebuild.
		LoadMembers();
		ServerController.OnClanUpdate += OnServerUpdate;
		ServerController.OnClanListUpdate += UpdateClanList;
		ServerController.OnClanSearchUpdate += UpdateSearchResult;
	}

	public ClanInfo getCurrentClan()
	{
		return CurrentClan;
	}

	public void SetPreviewClan(ClanInfo clan)
	{
		PreviewClan = clan;
	 }

	/// <summary>
	/// Preview mode is set before the request so that, when the server update arrives, LoadMembers
	/// reads OtherClanMembers. The mode stays Preview until SetVievMode is called again.
	/// </summary>
	public void OpenOtherClan(int clan_id)
	{
		LogController.Log("View Clan " + CurrentClan.ClanID + " Profile", LogController.LogType.Info);
		ClanController.Instance.SetVievMode(ClanViewType.Preview);
		ServerController.Instance.GetClanMembers(clan_id);
	}

	public int getMyClanRegions()
	{
		// Reports 0 regions when the player is not in a clan, whatever CurrentClan holds.
		if(Joined)
		{
			return CurrentClan.Regions;
		}
		return 0;
	}

	public void UpdateClan()
	{
		OnServerUpdate();
	}

	private void UpdateSearchResult()
	{
		//----------------------------------------------------------convert list-----------------------------------------------------------------
		Dictionary<int, ClanInfo> data = OnlineBuffer.Instance.ClanSearchList;
		// New collections replace the old ones instead of being cleared. The source is a
		// dictionary, so Add cannot meet a duplicate key.
		SearchResult = new List<ClanInfo>();
		SearchResultHash = new Dictionary<int, ClanInfo>();
		foreach (KeyValuePair<int, ClanInfo> item in data)
		{
			SearchResult.Add(item.Value);
			SearchResultHash.Add(item.Key, item.Value);
		}
		// ClanComparer sorts by Glory, highest first: clans with 10 and 30 glory end up as 30,
		// then 10.
		SearchResult.Sort(CompareClan);
		//----------------------------------------------------------convert list-----------------------------------------------------------------
		if(OnSearchUpdate != null)
		{
			OnSearchUpdate();	
		}
	}
	public void SetVievMode(ClanViewType type)
	{
		this.ViewMode = type;
	}
	/// <summary>
	/// Copies server fields into the backing properties. MinGlory takes the clan's MinLevel, which
	/// ClanEditor later shows in its minimum-level field.
	/// </summary>
	public void UpdateMyClanInfo(ClanInfo info)
	{
		CurrentClan = info;
		//-------------update from server data
		this.ClanName = CurrentClan.Name;
		this.Description = CurrentClan.Description;
		this.ClanID = CurrentClan.ClanID;
		this.CountryID = CurrentClan.Country;
		this.JoinType = CurrentClan.JoinType;
		this.MinGlory = CurrentClan.MinLevel;
		this.Level = CurrentClan.Level;
		this.TotalGlory = CurrentClan.Glory;
		//------

		if(this.ClanID > 0)
		{
			Joined = true;
		}
		else
		{
			Joined = false;
		}
	}
	
	/// <summary>
	/// Rebuilds the list before notifying, so listeners always read the fresh MemberList.
	/// </summary>
	private void OnServerUpdate()
	{
		LoadMembers();
		if(OnMembersUpdate != null)
		{
			OnMembersUpdate();	
		}
	}

	public void UpdateClanList()
	{
		StatisticsResult = new List<ClanInfo>();
		ClanListHash = new Dictionary<int, ClanInfo>();

		Dictionary<int, ClanInfo> statisticsList = OnlineBuffer.Instance.ClanList;
		// A null top list leaves StatisticsResult empty, but OnTopListUpdate still fires.
		if(statisticsList != null)
		{
			foreach (KeyValuePair<int, ClanInfo> item in statisticsList)
			{
				StatisticsResult.Add(item.Value);
				ClanListHash.Add(item.Key, item.Value);
			}
		}
		StatisticsResult.Sort(CompareClan);
		//----------------------------------------------------------convert list-----------------------------------------------------------------
		if(OnTopListUpdate != null)
		{
			OnTopListUpdate();	
		}
	}

	public int ClanID
	{
		get
		{
			return clan_id;
		}
		set
		{
			clan_id = value;
		}
	}

	public int CountryID
	{
		get
		{
			return countryID;
		}
		set
		{
			countryID = value;
		}
	}

	public string ClanName
	{
		get
		{
			return clan_name;
		}
		set
		{
			clan_name = value;
		}
	}

	public string Status
	{
		get
		{
			return status;
		}
		set
		{
			status = value;
		}
	}

	public int NextPoints
	{
		get
		{
			return next_points;
		}
		set
		{
			next_points = value;
		}
	}
	
	public int MaxMembers
	{
		get
		{
			return max_members;
		}
		set
		{
			max_members = value;
		}
	}

	public string Description
	{
		get
		{
			return ClanDescription;
		}
		set
		{
			ClanDescription = value;
		}
	}
	
	public int MinGlory
	{
		get
		{
			return minGlory;
		}
		set
		{
			minGlory = value;
		}
	}

	public int Points
	{
		get
		{
			return points;
		}
		set
		{
			points = value;
		}
	}
	
	public int Level
	{
		get
		{
			return level;
		}
		set
		{
			level = value;
		}
	}
	
	public int Experience
	{
		get
		{
			return exp;
		}
		set
		{
			exp = value;
		}
	}
	
	public int TotalGlory
	{
		get
		{
			return total_glory;
		}
		set
		{
			total_glory = value;
		}
	}
	
	public int JoinType
	{
		get
		{
			return join_type;
		}
		set
		{	
			join_type = value;
		}
	}
	
	public int GetMemberCount()
	{
		return MemberList.Count;
	}
	
	/// <summary>
	/// Indexes the sorted MemberList; any out-of-range index returns null instead of throwing.
	/// </summary>
	public ClanMember getMember(int index)
	{
		if(index >= 0 && index < MemberList.Count )
		{
			return MemberList[index];
		}
		return null;
	}
	
	/// <summary>
	/// Sums Glory over the loaded members; an empty list gives 0.
	/// </summary>
	public int GetMembersGlory()
	{
		int glory = 0;
		for(int i=0;i<MemberList.Count;i++)
		{
			glory += MemberList[i].Glory;
		}
		return glory;
	}
	
	public ClanInfo getClanInfo(int index)
	{
		if(index >= 0 && index < SearchResult.Count)
		{
			return SearchResult[index];
		}
		return null;
	}

	public ClanInfo getClanStatistics(int index)
	{
		if(index >= 0 && index < StatisticsResult.Count)
		{
			return StatisticsResult[index];
		}
		return null;
	}

	public int getStatisticCount()
	{
		return StatisticsResult.Count;
	}

	
	public ClanMember getMemberWithID(int id)
	{
		if(MemberHash.ContainsKey(id))
		{
			return MemberHash[id];
		}
		return null;
	}
	
	public bool HasMemberInClan(int id)
	{
		if(MemberHash.ContainsKey(id))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only Open, Invitations and Closed have labels; any other value, such as All, returns an
	/// empty string.
	/// </summary>
	public string GetTypeText(JoinType t)
	{
		String text = String.Empty;
		if(t == global::JoinType.Open)
		{
			text = TextController.Instance.getText(Enums.LabelType.Label_JoinType1.ToString());
			return text;
		}
		if(t == global::JoinType.Invitations)
		{
			text = TextController.Instance.getText(Enums.LabelType.Label_JoinType2.ToString());
			return text;
		}
		
		if(t == global::JoinType.Closed)
		{
			text = TextController.Instance.getText(Enums.LabelType.Label_JoinType3.ToString());
			return text;
		}
		return text;
	}

	/// <summary>
	/// Rank 3 is co-leader on the scale noted in CanPromote.
	/// </summary>
	public int GetCoLeaderCount()
	{
		int count = 0;
		foreach(ClanMember member in MemberList)
		{
			if(member.Rank == 3)
			{
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Maps rank ids 1 to 4 to localized names; any other id returns an empty string.
	/// </summary>
	public string getClanRankName(int id)
	{
		if(id == 1)
		{
			return TextController.Instance.getText(Enums.LabelType.Label_Member.ToString());
		}
		if(id == 2)
		{
			return TextController.Instance.getText(Enums.LabelType.Label_Elder.ToString());
		}
		if(id == 3)
		{
			return TextController.Instance.getText(Enums.LabelType.Label_CoLeader.ToString());
		}
		if(id == 4)
		{
			return TextController.Instance.getText(Enums.LabelType.Label_Leader.ToString());
		}
		return String.Empty;
	}
	
	public int getSearchCount()
	{
		return SearchResult.Count;
	}

	/// <summary>
	/// The result string is "0" on success or a text key on failure. Promoting an elder (rank 2)
	/// creates a co-leader, so it first checks the limit for the clan's level. For example, with a
	/// limit of 2 and 2 existing co-leaders, 2 + 1 &gt; 2 fails with msg.clan.6. The player's rank
	/// must then be strictly higher than the target's.
	/// </summary>
	public bool CanPromote(ClanMember member, out String result)
	{
		result = "0";
		//check free slots
		if(member.Rank == 2) //1- member 2- elder 3- co leader 4- leader
		{
			ClanLevelInfo info = BalanceController.Instance.GetClanLevel(this.CurrentClan.Level);
			int coleader_limit = info.coleader_count;
			if(coleader_limit < 1)
			{
				result = "msg.clan.6";
				return false;
			}
			int coleaders_count = GetCoLeaderCount();
			if((coleaders_count + 1) > coleader_limit)
			{
				result = "msg.clan.6";
				return false;
			}
		}
		if(CurrentRank > member.Rank)
		{
			//lower rank
			result = "0";
			return true;
		}
		else
		{
			//error not enought permissions
			result = "msg.clan.5";
			return false;
		}
	}
	/// <summary>
	/// Succeeds only when the player outranks the target; equal ranks are refused.
	/// </summary>
	public bool CanDemote(ClanMember member, out String result)
	{
		result = "0";
		if(CurrentRank > member.Rank)
		{
			//mark member as Current Rank should be always bigger
			result = "0";
			return true;
		}
		else
		{
			//error not enought permissions
			result = "msg.clan.6";
			return false;
		}
	}

	/// <summary>
	/// Grants only to elders (rank 2) acting on a lower rank, which on this scale means plain
	/// members.
	/// </summary>
	public bool CanUpDown(ClanMember member, out String result)
	{
		result = "0";
		if(  CurrentRank == 2  && CurrentRank > member.Rank)// elders promote members
		{
			result = "0";
			return true;
		}
		else
		{
			//error not enought permissions
			result = "msg.clan.6";
			return false;
		}
	}
	/// <summary>
	/// Uses the same strict outranking rule as CanDemote, but returns msg.clan.7.
	/// </summary>
	public bool CanKick(ClanMember member, out String result)
	{
		result = "0";
		if(CurrentRank > member.Rank)
		{
			//mark member as Current Rank should be always bigger
			result = "0";
			return true;
		}
		else
		{
			//error not enought permissions
			result = "msg.clan.7";
			return false;
		}
	}
	/// <summary>
	/// Only the leader (rank 4) is restricted, and only while other members are loaded. MemberList
	/// reflects whichever clan LoadMembers last read, according to ViewMode.
	/// </summary>
	public bool CanLeaveClan(ClanInfo clan, out String result)
	{
		result = "0";
		if(CurrentRank == 4) //1- member 2- elder 3- co leader 4- leader
		{
			if(MemberList.Count <= 1)
			{
				//clan leader alone in his clan he can leave clan
				return true;
			}
			else
			{
				result = "msg.clan.8";
				//error not enought permissions
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Overwrites an existing entry, so the rate window restarts from the most recent send.
	/// </summary>
	public void AddRequestTimestamp(int ClanID)
	{
		if(ClanRequestsTimeStamps.ContainsKey(ClanID))
		{
			ClanRequestsTimeStamps[ClanID] = TimeController.ServerTime;
		}
		else
		{
			ClanRequestsTimeStamps.Add(ClanID,TimeController.ServerTime);
		}
	}

	/// <summary>
	/// Refuses a resend while fewer than 60 units of ServerTime have passed. For example, a send at
	/// 1000 is refused at 1059 (59 &lt; 60) and allowed at 1060. Clans never sent to always pass.
	/// </summary>
	public bool FitsSameSendRequestRate(int ClanID)
	{
		if(ClanRequestsTimeStamps.ContainsKey(ClanID))
		{
			float timestamp = ClanRequestsTimeStamps[ClanID];
			if(TimeController.ServerTime - timestamp < 60f)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Same overwrite-or-add rule as AddRequestTimestamp, keyed by the invited user instead of the
	/// clan.
	/// </summary>
	public void AddInviteTimestamp(int UserID)
	{
		if(ClanInviteTimeStamps.ContainsKey(UserID))
		{
			ClanInviteTimeStamps[UserID] = TimeController.ServerTime;
		}
		else
		{
			ClanInviteTimeStamps.Add(UserID,TimeController.ServerTime);
		}
	}
	
	/// <summary>
	/// Same 60-unit window as FitsSameSendRequestRate, applied to the invited user id.
	/// </summary>
	public bool FitsSameSendInviteRate(int UserID)
	{
		if(ClanInviteTimeStamps.ContainsKey(UserID))
		{
			float timestamp = ClanInviteTimeStamps[UserID];
			if(TimeController.ServerTime - timestamp < 60f)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Checks run in a fixed order, and the first failure sets result_id: unknown level gives an
	/// empty id, then closed gives msg.clan.3, already in a clan gives msg.clan.4, full gives
	/// msg.clan.1, and too low a player level gives msg.clan.2. Fullness is tested before level, so
	/// a full clan reports msg.clan.1 even to an underleveled player.
	/// </summary>
	public bool CanJoinThisClan(ClanInfo clan, out String result_id)
	{
		result_id = String.Empty;
		ClanLevelInfo level_info = BalanceController.Instance.GetClanLevel(clan.Level);
		if(level_info != null)
		{
			if(clan.JoinType == (int)global::JoinType.Closed)
			{	
				result_id = "msg.clan.3";
				LogController.Log("This clan is closed type", LogController.LogType.Info);
				return false;
			}
			if(Joined)
			{
				result_id = "msg.clan.4";
				LogController.Log("You already in clan", LogController.LogType.Info);
				return false;
			}
			if(clan.MembersCount < level_info.max_members)
			{
				if(clan.MinLevel <= Player.Level)
				{
					result_id = "0";
					return true;
				}
				else
				{
					result_id = "msg.clan.2";
					LogController.Log("Need More Level to Join", LogController.LogType.Info);
					return false;
				}
			}
			else
			{
				result_id = "msg.clan.1";
				LogController.Log("Max Members Limit", LogController.LogType.Info);
			}
		}
		return false;
	}
	
	private void LoadMembers()
	{
		//----------------------------------------------------------convert list-----------------------------------------------------------------
		this.MemberList = new List<ClanMember>();
		this.MemberHash = new Dictionary<int, ClanMember>();
		Dictionary<int, ClanMember> data = OnlineBuffer.Instance.ClanMembers;
		// In Preview mode the member list shows the other clan, not the player's own.
		if(ViewMode == ClanViewType.Preview)
		{
			data = OnlineBuffer.Instance.OtherClanMembers;
		}
		if(data != null)
		{
			foreach (KeyValuePair<int, ClanMember> item in data)
			{
				MemberList.Add(item.Value);
				MemberHash.Add(item.Key, item.Value);
			}
		}
		if(MemberList.Count > 0)
		{
			// ClanMemberComparer orders members by profile level, highest first.
			MemberList.Sort(CompareClanMember);
		}
		//----------------------------------------------------------convert list-----------------------------------------------------------------
	}
	
	/// <summary>
	/// An invite is added and given a chat field only once per ID, and only if chat has not already
	/// marked it read.
	/// </summary>
	public void AddInvite(ClanInvite invite)
	{
		if(!InviteHash.ContainsKey(invite.ID) && !ChatController.Instance.IsReaded(invite))
		{
			InviteList.Add(invite);
			InviteHash.Add(invite.ID, invite);
			ChatController.Instance.CreateInviteField(invite);
		}
	}
	
	public void AddRequest(ClanRequest req)
	{
		// A request is shown only if it is new by ID, its user is not already a member, has not
		// been declined, has not already had a request shown, and chat has not marked it read.
		if(!RequestHash.ContainsKey(req.ID) &&
			!HasMemberInClan(req.userID) &&
			!DeclineList.Contains(req.userID) &&
			!RequestUserStory.Contains(req.userID) &&
			!ChatController.Instance.IsReaded(req))
		{
			RequestList.Add(req);
			RequestHash.Add(req.ID, req);
			RequestUserStory.Add(req.userID);
			ChatController.Instance.CreateRequestField(req);
		}
	}
	
	public void CleanInvites()
	{
		InviteList.Clear();
		InviteHash.Clear();
	}
	
	public void CleanRequests()
	{
		RequestList.Clear();
		RequestHash.Clear();
		// Clearing the history lets the same users send requests again; DeclineList is kept.
		RequestUserStory.Clear();
	}
	
	public ClanInvite GetInvite(int ID)
	{
		if(InviteHash.ContainsKey(ID))
		{
			return InviteHash[ID];
		}
		return null;
	}
	
	public ClanRequest GetRequest(int ID)
	{
		if(RequestHash.ContainsKey(ID))
		{
			return RequestHash[ID];
		}
		return null;
	}
	
	/// <summary>
	/// No duplicate check is made; the list is only tested with Contains, so repeats are harmless.
	/// </summary>
	public void DeclineUserRequest(int user_id)
	{
		DeclineList.Add(user_id);
	}
}

/// <summary>
/// One row of clan-level balance data; CanJoinThisClan reads max_members and CanPromote reads
/// coleader_count.
/// </summary>
public class ClanLevelInfo
{
	public int level;
	public int exp_limit;
	public int max_members;
	public int coleader_count;
	public float bonus_training_points;
	public float quest_point_limit;
	public float tax_bonus_leader;
	public float tax_bonus_coleader;
	public float tax_bonus_member;
}

public class ClanInvite : ChatMessage
{
	/// <summary>
	/// Key used by InviteHash to drop duplicate invites.
	/// </summary>
	public int ID;
	
	public int ClanGlory;
	public int ClanLevel;
	public int ClanZones;
	public int JoinType;
	public int CountryID;
}

public class ClanRequest : ChatMessage
{
	/// <summary>
	/// Key used by RequestHash to drop duplicate requests.
	/// </summary>
	public int ID;
}
