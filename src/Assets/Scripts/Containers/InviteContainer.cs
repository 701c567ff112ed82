/*
 * Holds one clan invite for a message row; Accept or Decline sends that invite's ID to the server
 * and destroys the row. Ini has to run first, because both handlers read the stored invite.
 */
using UnityEngine;

public class InviteContainer:MessageContainer
{
    ClanInvite invite;
    public InviteContainer():base()
    {
    }

    public override void Ini(ClanInvite invite)
    {
        LogController.Log(invite.ID);
        this.invite = invite;
    }

    public void Accept()
    {
        // When the check reports the invite missing, for example because Ini was never called, the
        // method returns before it sends anything or destroys the row.
        if (LogController.CheckNullReport(invite, "invite is null"))
        {
            return;
        }
        ServerController.Instance.ClanInviteAccept(invite.ID);
        Destroy(gameObject);
    }
    public void Decline()
    {
        if (LogController.CheckNullReport(invite, "invite is null"))
        {
            return;
        }
        ServerController.Instance.ClanInviteDecline(invite.ID);
        Destroy(gameObject);
    }

}
