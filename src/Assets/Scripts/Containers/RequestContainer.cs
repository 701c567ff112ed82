/*
 * Holds one clan join request for a row; Accept or Decline sends the request's ID to the server
 * and destroys the row. Ini must run before either handler, since both read request.ID.
 */
using UnityEngine;

public class RequestContainer:MessageContainer
{
    ClanRequest request;
    public RequestContainer() : base()
	{
	}

    public override void Ini(ClanRequest request)
    {
        this.request = request;
    }
    public void Accept()
    {
        ServerController.Instance.ClanAcceptRequest(request.ID);
        Destroy(gameObject);
    }
    public void Decline()
    {
        ServerController.Instance.ClanDeclineRequest(request.ID);
        Destroy(gameObject);
    }

}
