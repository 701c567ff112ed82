/*
 * Shifts this layer's local position against a given movement, scaled by parallaxFactor, with
 * vertical shifts damped further by 0.35.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{ 
 
    public float parallaxFactor;

    public void Move(float deltaX, float deltaY)
    {
        Vector3 newPos = transform.localPosition;
        newPos.x -= deltaX * parallaxFactor;
        newPos.y -= deltaY * parallaxFactor * 0.35f;  
 
        transform.localPosition = newPos; 
    }

}
