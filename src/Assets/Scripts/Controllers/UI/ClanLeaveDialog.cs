/*
 * Leave closes the warning, sends the clan leave request and closes the clan window; Cancel only
 * closes the warning.
 */
using UnityEngine;

public class ClanLeaveDialog : MonoBehaviour {

	public void Leave()
	{
		GetComponent<WarningWindow>().CloseWindow();
		ServerController.Instance.ClanLeave();
		Interface.Instance.CloseClanWindow();
	}
	public void Cancel()
	{
		GetComponent<WarningWindow>().CloseWindow();
	}
}
