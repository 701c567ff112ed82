/*
 * Shows or hides the five action buttons of the shared chat context panel for each kind of entry
 * (plain message, join request, clan invite, member request). The clan-profile button also slides
 * sideways into the slot of whichever button is hidden. Each Switch method sets the active state
 * of every button it touches, so a call fully replaces the previous layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatAdditionalPanel : MonoBehaviour
{
    public Button acceptButton, profileButton, refuseButton, clanProfileButton, inviteButton;

    private void Awake()
    {
    }

    /// <summary>
    /// Plain message layout: the player with a clan gets the clan-profile button, a player without
    /// one gets the invite button instead. The accept button is hidden, so the clan-profile button
    /// is moved into its slot.
    /// </summary>
    public void SwitchViewToMessagePanel(bool isHasClan)
    {
        acceptButton.gameObject.SetActive(false);
        refuseButton.gameObject.SetActive(false);

        profileButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(isHasClan);
        MoveButtonToAccept();
        inviteButton.gameObject.SetActive(!isHasClan);
    }

    /// <summary>
    /// Same as SwitchViewToMessagePanel, except the invite button is always hidden, even when
    /// isHasClan is false.
    /// </summary>
    public void SwitchViewToMessagePanelSimple(bool isHasClan)
    {
        acceptButton.gameObject.SetActive(false);
        refuseButton.gameObject.SetActive(false);

        profileButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(isHasClan);
        MoveButtonToAccept();
        inviteButton.gameObject.SetActive(false);
    }

    public void SwitchViewToRequestPanel()
    {
        profileButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        refuseButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(false);
        inviteButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Invite layout hides the profile button, so the clan-profile button takes over its horizontal
    /// position next to accept and refuse.
    /// </summary>
    public void SwitchViewToInvitePanel()
    {
        profileButton.gameObject.SetActive(false);

        acceptButton.gameObject.SetActive(true);
        refuseButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(true);

        MoveButtonToProfile();
        inviteButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The clan-profile button is hidden here but is still moved to the profile slot, so a later
    /// layout that shows it finds it there.
    /// </summary>
    public void SwitchViewToClanInvitePanel()
    {
        profileButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        refuseButton.gameObject.SetActive(true);

        clanProfileButton.gameObject.SetActive(false);
        MoveButtonToProfile();
        inviteButton.gameObject.SetActive(false);
    }

    public void SwitchViewToRequestMemberPanel()
    {
        profileButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(false);
        refuseButton.gameObject.SetActive(false);

        clanProfileButton.gameObject.SetActive(false);
        inviteButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves only horizontally: x comes from the accept button and y stays the same. z is reset to
    /// 0 because the two-argument Vector3 constructor leaves it at zero.
    /// </summary>
    void MoveButtonToAccept()
    {
        Vector3 position = new Vector3(acceptButton.transform.position.x, clanProfileButton.transform.position.y);
        clanProfileButton.transform.position = position;
    }

    /// <summary>
    /// Same as MoveButtonToAccept but aligns with the profile button's x.
    /// </summary>
    void MoveButtonToProfile()
    {
        Vector3 position = new Vector3(profileButton.transform.position.x, clanProfileButton.transform.position.y);
        clanProfileButton.transform.position = position;
    }
}
