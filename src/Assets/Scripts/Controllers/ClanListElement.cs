/*
 * Fills a list row from the clan at its index and, on tap, hands that clan to the enclosing
 * ListWindow's popup. Which clan source it reads depends on the parent group's list type.
 */
using UnityEngine;
using UnityEngine.UI;

// A clan row of the search or top list; a tap shows the clan popup of its ListWindow.
public class ClanListElement : GroupElement
{
    public Text PlaceLabel;
    public Text ClanName;
    public Text LevelLabel;
    public Text MembersLabel;
    public Text GloryLabel;
    public Image Flag;

    public ClanInfo GetClan()
    {
        // A row of the top list reads the clan statistics; any other row, including one with no
        // parent group, reads the clan info at the same index.
        ClanListUpdateGroup group = GetComponentInParent<ClanListUpdateGroup>();
        if (group != null && group.ListType == ClanListType.Top)
        {
            return ClanController.Instance.getClanStatistics(index);
        }
        return ClanController.Instance.getClanInfo(index);
    }

    public override void UpdateInfo()
    {
        ClanInfo clan = GetClan();
        if (clan == null)
        {
            return;
        }
        // Place is 1-based: index 0 shows 1.
        PlaceLabel.text = (index + 1).ToString();
        ClanName.text = clan.GetClanName();
        LevelLabel.text = clan.Level.ToString();
        MembersLabel.text = clan.MembersCount.ToString();
        GloryLabel.text = clan.Glory.ToString();
        Flag.sprite = Storage.Instance.GetLanguageIcon(clan.Country);
    }

    public void ButtonPress()
    {
        ClanInfo clan = GetClan();
        ListWindow window = GetComponentInParent<ListWindow>();
        if (clan != null && window != null)
        {
            window.SetViewClanButtonPosition(transform, Vector2.zero, index, clan);
        }
    }
}
