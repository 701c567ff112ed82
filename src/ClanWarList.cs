/*
 * Keeps a recycled scroll list of clan war entries sized to the count held by ClanWarController.
 * Its window calls UpdateList when war data changes, and OnEnable rebuilds the list whenever the
 * list is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClanWarList : MonoBehaviour
{
	public static ClanWarList Instance;

	public List<ElementUpdateGroup> ContentGroups = new List<ElementUpdateGroup>();

	public GroupContentFitter scrollFitter;

	public void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// ResetScroll runs before the count is applied, so a reopened list starts at its top.
	/// </summary>
	public void OnEnable()
	{
		scrollFitter.ResetScroll();
		int resultCount = ClanWarController.Instance.GetClanWarListCount();
		scrollFitter.UpdateScroll(resultCount);
		UpdateList();
	}

	public void UpdateList()
	{
		int resultCount = ClanWarController.Instance.GetClanWarListCount();
		scrollFitter.UpdateScroll(resultCount);

		// Exactly five groups are used, so ContentGroups needs at least five entries. Moving each
		// one to last sibling in index order leaves them in list order under their parent.
		for (int i = 0; i < 5; i++)
		{
			ContentGroups[i].transform.SetAsLastSibling();
			ContentGroups[i].Initialize(resultCount);
		}
	}
}
