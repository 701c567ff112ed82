using UnityEngine;

// Zoom of the battle camera (its field of view), read as 0 (closest) .. 1 (farthest).
public class BattleZoom : MonoBehaviour
{
    public float MinZoom = 30f;
    public float MaxZoom = 60f;

    private Camera ZoomCamera;

    void Awake()
    {
        ZoomCamera = GetComponent<Camera>();
    }

    public float GetZeroOneZoom()
    {
        // Example: fieldOfView 45 with 30..60 gives 0.5; values outside clamp to 0 or 1.
        return Mathf.Clamp01((ZoomCamera.fieldOfView - MinZoom) / (MaxZoom - MinZoom));
    }
}
