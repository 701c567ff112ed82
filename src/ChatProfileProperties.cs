/*
 * Popup shown over a chat message, offering the sender's player profile, clan profile or a clan
 * invite. SetViewProperties reparents the popup onto the message's rect and remembers the message;
 * the button handlers then act on that stored message, so it must be called before any of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatProfileProperties : MonoBehaviour
{
    public GameObject HaveClan;
    public GameObject DoesentHaveClan;
    public GameObject SendInviteButton;

    private MessageContainer Message;

    public RectTransform thisRect;

    public void SetViewProperties(MessageContainer info)
    {
        // Zero anchored position, size delta and unit scale fit the popup to the message rect as
        // its anchors define.
        transform.SetParent(info.thisRect.transform);
        thisRect.anchoredPosition = Vector3.zero;
        thisRect.sizeDelta = Vector2.zero;
        thisRect.localScale = Vector3.one;
        gameObject.SetActive(true);
        Message = info;
        if (Message.ClanID > 0)
        {
            HaveClan.SetActive(true);
            DoesentHaveClan.SetActive(false);
        }
        else
        {
            HaveClan.SetActive(false);
            DoesentHaveClan.SetActive(true);
            UpdateInviteButton();
        }


    }

    /// <summary>
    /// From SetViewProperties this runs only when the message's ClanID is not positive. A local
    /// ClanID above zero then always differs, so the button shows whenever the local player has a
    /// clan.
    /// </summary>
    public void UpdateInviteButton()
    {
        if (ClanController.Instance.ClanID > 0)
        {
            if (ClanController.Instance.ClanID != Message.ClanID)
            {
                SendInviteButton.SetActive(true);
            }
            else
            {
                SendInviteButton.SetActive(false);
            }
        }
        else
        {
            SendInviteButton.SetActive(false);
        }



    }

    public void PlayerProfile()
    {
        LogController.Log("View Player Profile: " + Message.UserID, LogController.LogType.Info);
        ServerController.Instance.RequestProfile(Message.UserID);
    }

    public void ClanProfile()
    {
        LogController.Log("View Clan Profile", LogController.LogType.Info);
        ClanController.Instance.OpenOtherClan(Message.ClanID);
    }

    /// <summary>
    /// The invite is sent only if ClanController allows another invite to this user. Its timestamp
    /// is recorded afterward so the rate check applies to the next attempt.
    /// </summary>
    public void SendInvite()
    {
        if (ClanController.Instance.FitsSameSendInviteRate(Message.UserID))
        {
            LogController.Log("Sending invite to user" + Message.UserID, LogController.LogType.Info);
            ServerController.Instance.SendClanInvite(Message.UserID, "Join my clan");
            ClanController.Instance.AddInviteTimestamp(Message.UserID);
        }
    }
}
