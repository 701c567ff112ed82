/*
 * Sizes a scrolling member list and fills its row groups. The count comes from ClanController for
 * the player's own clan and from ClanWarController.Clan2MemberList otherwise. OnEnable chooses by
 * the ID field, where 1 means the own clan, and UpdateList chooses by comparing a clan ID.
 * OnEnable also builds the localized "Wins/Battles" column heading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanMembersList : MonoBehaviour {

	public GroupContentFitter scrollFitter;
    /// <summary>
    /// Set by whichever instance ran Awake last. ClanWarWindow holds two lists of this type.
    /// </summary>
    public static ClanMembersList Instance;
	public Text BattlesLabel;
	public int ID;
    public List <ElementUpdateGroup> ContentGroups = new List<ElementUpdateGroup>();
    public void Awake()
    {
        Instance = this;
    }

    public void OnEnable()
    {
		scrollFitter.ResetScroll();
		int Count = 0;
		if (ID == 1) {
			Count = ClanController.Instance.GetMemberCount();
		} else {
			Count = ClanWarController.Instance.Clan2MemberList.Count;
		}
		scrollFitter.UpdateScroll(Count);
		string Battles = TextController.Instance.getText("Label_Battles", false);
		string Wins = TextController.Instance.getText("Label_Wins", false);
		BattlesLabel.text = Wins+"/"+Battles;
    }

    public void UpdateList(int ClanID) {
		int Count = 0;
		if (ClanID == ClanController.Instance.ClanID) {
			Count = ClanController.Instance.GetMemberCount();
		} else {
			Count = ClanWarController.Instance.Clan2MemberList.Count;
		}
		scrollFitter.UpdateScroll(Count);
		// Exactly the first five groups are used, so ContentGroups needs at least five entries.
		// Moving each one to last sibling in turn leaves them at the end of the parent in list
		// order.
		for (int i = 0; i < 5; i++) {
			ContentGroups[i].transform.SetAsLastSibling();
			ContentGroups[i].Initialize(Count);
		}
    }
}
