/*
 * Watches this object's horizontal position every frame, also in edit mode, and reports each
 * change to onCameraTranslate subscribers as old x minus new x.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParallaxCamera : MonoBehaviour
{
    public delegate void ParallaxCameraDelegate(float deltaMovement); 
    public ParallaxCameraDelegate onCameraTranslate;      

    private float oldPosition;

    void Start() {
        oldPosition = transform.position.x;
    }

    void Update() { 
        if (transform.position.x != oldPosition)
        { 
            if (onCameraTranslate != null)
            {
                // Example: moving from x = 5 to x = 7 sends -2.
                float delta = oldPosition - transform.position.x;
                onCameraTranslate(delta); 
            }

            oldPosition = transform.position.x; 
        }  
    }
}
