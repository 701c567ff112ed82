/*
 * Opens the expedition window on click, unless another window or the chat panel is active.
 */
using UnityEngine;

public class ExpeditionShip : MonoBehaviour
{
    void OnMouseDown()
    {
        if (!Interface.isSomeWindowActive && !Interface.Instance.IsWindowActive(Interface.Instance.ChatWindowPanel))
        {
            ExpeditionController.Instance.OpenExpeditionWindow();
        }
    }
}
