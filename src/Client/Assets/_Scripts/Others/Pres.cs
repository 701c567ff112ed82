/*
 * Forwards a mouse-up on a city object to its parent Building. This happens only with fewer than
 * two touches, no open windows and a current EventSystem selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CityPress : MonoBehaviour
{
    void OnMouseUp()
    {
        if ((Input.touchCount < 2 && Interface.Instance.GetWindowsCount() == 0 && EventSystem.current.currentSelectedGameObject != null))
        {
            // Layer 5 is Unity's built-in UI layer. A selection on any other layer is only logged,
            // and the press is dropped.
            if (EventSystem.current.currentSelectedGameObject.layer == 5)
            {
                LogController.Log("Pressed City", LogController.LogType.Info);
                // GetComponentInParent also checks this object itself.
                GetComponentInParent<Building>().OnPress();
            }
            else
            {
                LogController.Log("Building is pressed, but its probably covered by something, abort action", LogController.LogType.Info);
            }
        }
    }
}
