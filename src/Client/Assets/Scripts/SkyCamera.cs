using UnityEngine;

/// <summary>
/// Background sky camera that follows the zoom of the map camera.
/// </summary>
public class SkyCamera : MonoBehaviour
{
    public float MinSize = 4f;
    public float MaxSize = 6f;

    private Camera skyCamera;

    /// <summary>Sets the sky's size at the place of value between min and max of the map zoom.</summary>
    public void SetNormilizedTarget(float min, float max, float value)
    {
        if (skyCamera == null)
        {
            skyCamera = GetComponent<Camera>();
        }
        float t = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 0f;
        skyCamera.orthographicSize = Mathf.Lerp(MinSize, MaxSize, t);
    }
}
