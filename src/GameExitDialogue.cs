/*
 * Quits the application, or closes the attached WarningWindow on cancel.
 */
using UnityEngine;

public class GameExitDialogue : MonoBehaviour
{
	
	public void Exit()
    {
        Application.Quit();
    }

    public void Cancel()
    {
        GetComponent<WarningWindow>().CloseWindow();
    }
}
