/*
 * Holds the clan chosen in the list and runs the popup's two actions, opening that clan's profile
 * or sending a join request; each action first hides the popup.
 */
using UnityEngine;

// The popup over a clan row: view the clan's profile or join it.
public class ClanListPropetries : MonoBehaviour
{
    public RectTransform thisRect;
    public GameObject JoinButton;

    private ClanInfo Clan;

    public void SetViewProperties(ClanInfo info)
    {
        Clan = info;
        // Join shows only when the player's ClanID is zero or less and the clan's join type is
        // open.
        JoinButton.SetActive(ClanController.Instance.ClanID <= 0 && info.GetJoinType() == JoinType.Open);
    }

    public void ViewClan()
    {
        gameObject.SetActive(false);
        ClanController.Instance.SetPreviewClan(Clan);
        ClanController.Instance.OpenOtherClan(Clan.ClanID);
        ClanWindow.Instance.OpenClan();
    }

    public void JoinClan()
    {
        gameObject.SetActive(false);
        string error;
        if (ClanController.Instance.CanJoinThisClan(Clan, out error))
        {
            ServerController.Instance.ClanJoin(Clan.ClanID);
        }
        else
        {
            Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText(error));
        }
    }
}
