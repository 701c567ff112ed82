using System.Collections.Generic;

// The clan statistics window of ClanWindow: the top clans (clan_list), shown like the search results.
public class ClanListWindow : ListWindow
{
    public ScrollContentFitter scrollFitter;
    public List<ClanListUpdateGroup> ContentGroups = new List<ClanListUpdateGroup>();

    public void Open()
    {
        // The request goes out first, then the list is redrawn from the count ClanController holds
        // at this moment.
        ServerController.Instance.ClanList();
        UpdateList();
    }

    public void UpdateList()
    {
        HideButtons();
        scrollFitter.ResetScroll();
        scrollFitter.UpdateScroll(ClanController.Instance.getStatisticCount());
        for (int i = 0; i < ContentGroups.Count; i++)
        {
            // Moving each group to the end in turn leaves the groups in list order among their
            // siblings.
            ContentGroups[i].transform.SetAsLastSibling();
            ContentGroups[i].Initialize(ClanListType.Top);
        }
    }
}
