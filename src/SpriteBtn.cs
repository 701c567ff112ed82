/*
 * Invokes the inspector-assigned onClick when a press on this collider is released.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteBtn : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.Events.UnityEvent onClick;

    private void OnMouseUp()
    {
        onClick.Invoke();
    }
}
