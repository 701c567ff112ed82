/*
 * Invokes the inspector-set action when a click is released over this collider and
 * Interface.IsColliderCanBePressed allows it.
 */
using UnityEngine.Events;
using UnityEngine;

public class SpriteButton : MonoBehaviour {

    [SerializeField]
    private UnityEvent action;

    private void OnMouseUpAsButton()
    {
        if (Interface.IsColliderCanBePressed)
        {
            action.Invoke();
        }
    } 
}
