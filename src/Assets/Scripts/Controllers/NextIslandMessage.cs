/*
 * A warning window that stays up until the player acts and refreshes its localized text and size
 * each time it is shown. On Go it closes itself as message window 2, then asks MapController to
 * move to the next island.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextIslandMessage : WarningWindow
{
    public Text Label;

    void Start()
    {
        this.AutoHide = false;
    }

    private void OnEnable()
    {

        Label.text = TextController.Instance.getText("NextIsland2");
        ResetSize();
    }

    public void Go()
    {
        Close();
        MapController.Instance.NextIsland();
    }

    public void Close()
    {
        Interface.Instance.CloseMessageWindow(2);
    }
}
