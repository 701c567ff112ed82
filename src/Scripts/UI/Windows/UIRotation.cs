/*
 * Rotates the object by rotationSpeed in the chosen space on each FixedUpdate, so the speed
 * applies per physics step.
 */
using UnityEngine;

public class UIRotation : MonoBehaviour
{
    public Vector3 rotationSpeed = Vector3.zero;
    public Space relativeTo = Space.Self;

    private void FixedUpdate()
    {
        transform.Rotate(rotationSpeed, relativeTo);
    }
}
