/*
 * Handles the two buttons of a confirmation dialog: Confirm closes the dialog and starts the
 * battle through CityCaptureWindow, and Close shuts both windows.
 */
using UnityEngine;

public class CaptureConfirmDialog : MonoBehaviour {
    public void Confirm() {
        GetComponent<WarningWindow>().CloseWindow();
        CityCaptureWindow.Instance.ToBattle();
    }

    public void Close() {
        CityCaptureWindow.Instance.Close();
        GetComponent<WarningWindow>().CloseWindow();
    }
}
