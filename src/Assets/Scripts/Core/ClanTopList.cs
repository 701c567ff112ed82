/*
 * Scrolling list of clan members that reloads whenever the member list or clan changes and shows
 * an admin button panel beside the selected row. The panel mode depends on edit mode and on what
 * ClanController allows for that member. Promote, Demote, Kick and OpenProfile act on the member
 * read back from the last selected row, and then hide the panel.
 */
using UnityEngine;

public class ClanTopList : UIList {
	
public static ClanTopList Instance;
/// <summary>
/// Tracks whether the admin panel is open, so a second tap on the same row closes it.
/// </summary>
bool showButtons = false;
public GameObject AdminButtons;
/// <summary>
/// The row last tapped; its Index is used to look up the selected member again.
/// </summary>
ListElement LastMember;
ClanMember selectedMember;
public GameObject Arrow;
public Vector3 ListTopDefaut = Vector3.zero;

Vector3 StartPos = new Vector3(0,87,0);
Vector3 Top = new Vector3(0,87,0);

float OffsetY = 43f;
int visible_count = 5;
int TempCount = 12;
void Awake()
{
	Instance = this;
}
// Use this for initialization
void Start () 
{
	// Unsubscribed in OnDestroy, so a destroyed list gets no more updates.
	ClanController.OnMembersUpdate += UpdateList;
	ServerController.OnClanUpdate += UpdateList;
	OnSelect += OnMemberSelect;
	SetParametersVertical(StartPos, OffsetY, visible_count);
	UpdateList();
}
void OnDestroy()
{
	ClanController.OnMembersUpdate -= UpdateList;
	ServerController.OnClanUpdate -= UpdateList;
}
public void OnMemberSelect(ListElement member)
{
	LogController.Log("Member Selected", LogController.LogType.Info);
	// A tap opens the panel unless it is already open for this same row, in which case it closes
	// it.
	if (!showButtons || LastMember != member)
	{
		
		ClanCard card = (ClanCard)member;
		if(card != null)
		{
			selectedMember = card.CurrentMember;
			
			LogController.Log("select member:"+selectedMember.PlayerID, LogController.LogType.Info);
		}
		ClanAdminButtons admin = AdminButtons.GetComponent<ClanAdminButtons>();
		// In edit mode, CanUpDown gives the elder button set and CanDemote the admin set; anything
		// else gets the simple set.
		if(ClanController.Instance.ViewMode == ClanEditMode.Edit)
		{
			string outMsg = string.Empty;
			
			if(ClanController.Instance.CanUpDown(selectedMember, out outMsg))
			{
				admin.SetMode(EditMode.Elder);
			}else if(ClanController.Instance.CanDemote(selectedMember, out outMsg))
			{
				admin.SetMode(EditMode.Admin);
			}else 
			{
				admin.SetMode(EditMode.Simple);
			}
		}else 
		{
			admin.SetMode(EditMode.Simple);
		}
	ShowButtons(member);
	}else 
		{
			HideButtons();
		}
	LastMember = member;
}
/// <summary>
/// Reads the member again by row index, so it reflects the current list data at that index.
/// </summary>
public ClanMember getSelectedMember()
{
	if(LastMember != null)
	{
		ClanMember member = ClanController.Instance.getMember(LastMember.Index);
		return member;
	}
	return null;
}
void OnEnable()
{
	ResetList();
	UpdateList();
}
public void ShowButtons(ListElement member)
{
	if(member != null)
	{
		showButtons = true;
		Vector3 memberPos = member.transform.position;
		Vector3 pos = AdminButtons.transform.position;
		// Aligns the panel with the row in world space first, then clamps it in local space.
		pos.y = memberPos.y;
		AdminButtons.transform.position = pos;
	
		Vector3 position = AdminButtons.transform.localPosition;
		Vector3 memberPosition = AdminButtons.transform.localPosition;
		if(AdminButtons.GetComponent<ClanAdminButtons>().GetEditMode() == EditMode.Admin)
		{
			// Each mode has its own clamp range so the panel of that height stays inside the list.
			position.y = Mathf.Clamp(position.y, 8.8f, 81.5f);
		}else if(AdminButtons.GetComponent<ClanAdminButtons>().GetEditMode() == EditMode.Simple)
		{
			position.y = Mathf.Clamp(position.y, -44.35f, 133.89f);
		}else //elder
		{
			position.y = Mathf.Clamp(position.y, -29.9f, 121.16f);
		}
		memberPosition.x = 13; //arrow over member
		Arrow.transform.localPosition = memberPosition;
		Arrow.SetActive(true);
		AdminButtons.transform.localPosition = position;
		AdminButtons.SetActive(true);
	}
}
public void HideButtons()
{
	showButtons = false;
	AdminButtons.SetActive (false);
	Arrow.SetActive(false);
}
public void OnScroll(Vector2 dir)
{
	int count = ClanController.Instance.GetMemberCount();
	OnScroll(dir, count);
	// Rows move when scrolling, so the panel is hidden rather than left beside the wrong row.
	HideButtons();
}
void UpdateList()
{
	int count = ClanController.Instance.GetMemberCount();
	LogController.Log("member count" + count, LogController.LogType.Info);
	Load(count);
}
public void ResetList()
{
	SlideObject.transform.localPosition = ListTopDefaut;
}
public void Promote()
{
	ClanMember member = getSelectedMember();
	
	string outMsg = string.Empty;
	if (ClanController.Instance.CanPromote(member, out outMsg))
	{
		// Requests a promotion only for ranks below 4, even when CanPromote allows it.
		if(member.Rank < 4)
		{
			ServerController.Instance.PromoteClanMember(member.DynamicID);
		}
	}else 
	{
		Interface.Instance.ShowMessageWindow(MsgType.OK, TextController.Instance.getText(outMsg, false));
	}

	HideButtons();
}
public void Demote()
{
	ClanMember member = getSelectedMember();

	string outMsg = string.Empty;
	if (ClanController.Instance.CanDemote(member, out outMsg))
	{
		ServerController.Instance.DemoteClanMember(member.DynamicID);
	}else 
		{
		Interface.Instance.ShowMessageWindow(MsgType.OK, TextController.Instance.getText(outMsg, false));
		}

	HideButtons ();
}
public void Kick()
{
	ClanMember member = getSelectedMember();

	string outMsg = string.Empty;
	if (ClanController.Instance.CanKick(member, out outMsg))
	{
		ServerController.Instance.KickClanMember(member.DynamicID);
	}else 
	{
		Interface.Instance.ShowMessageWindow(MsgType.OK, TextController.Instance.getText(outMsg, false));
	}

	HideButtons ();
}
public void OpenProfile()
{
	ClanMember member = getSelectedMember();
	HideButtons ();
	ServerController.Instance.RequestProfile (member.PlayerID);

}
}
