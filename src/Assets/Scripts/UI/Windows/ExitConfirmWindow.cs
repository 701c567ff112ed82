/*
 * Handles the Escape key, which Unity also reports for the Android back button, by closing the
 * topmost window. A recorded message window closes first, then a recorded regular window; if
 * neither is recorded, an exit confirmation appears. Other code records those windows through the
 * LastWindow and LastMessageWindow setters. The component requires Interface on the same object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// BackButtonController.
/// </summary>
[RequireComponent(typeof(Interface))]
public class BackButtonController : MonoBehaviour
{
    #region Internal Variables
    private Interface interfaceController;
    private GameObject lastWindow = null;
    private GameObject lastMessageWindow = null;
    #endregion

    private bool isKeyPressed = false;

    #region Accessors
    /// <summary>
    /// Sets the last window.
    /// </summary>
    /// <value>The last window.</value>
    public GameObject LastWindow
    {
        set { lastWindow = value; }
    }

    public GameObject LastMessageWindow
    {
        set { lastMessageWindow = value; }
    }
    #endregion

    #region Unity Callbacks
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        interfaceController = GetComponent<Interface>();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored until tutorial 320 is recorded, and also in the map editor and
            // during battle.
            if (!OnlineBuffer.Instance.MyTutorials.ContainsKey(320) || MainController.Instance.MapMode == MainController.MapModes.Editor || MainController.InBattle)
            {
                return;
            }
            isKeyPressed = true;
            MobileBackPressed();
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            isKeyPressed = false;
        }
    }
    #endregion

    /// <summary>
    /// Mobiles the back pressed.
    /// </summary>
    private void MobileBackPressed()
    {
        // Only one window closes per press, and a message window takes priority over a regular
        // one.
        if (lastMessageWindow != null)
        {
            interfaceController.DisableMessageWindow(lastMessageWindow);
            return;
        }

        if (lastWindow != null)
        {
                interfaceController.DisableWindow(lastWindow);
            return;
        }
        // With nothing recorded to close, the exit confirmation message is shown.
        Interface.Instance.ShowMessageWindow(11,TextController.Instance.getText("Label_Confirm_Exit"));
    }
}
