/*
 * On a mouse press, moves the map to the city only when the selected object is on layer 5, Unity's
 * default UI layer. Another layer only logs a message, and no selection does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowPress : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    private void OnMouseDown()
    {
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            if (EventSystem.current.currentSelectedGameObject.layer == 5)
                MapController.Instance.MoveToCity();
            else
                LogController.Log("Magic arrow is pressed, but its probably covered by something, abort action");
        }
    }
}
