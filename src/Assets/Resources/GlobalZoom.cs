/*
 * Zooms the world map camera by multiplying the orthographic size it had at first use by a zoom
 * factor, clamped to MinZoom..MaxZoom and passed on to the map. A two-finger pinch or a held
 * keypad key drives it, and a pinch disables map scrolling until at most one finger remains.
 */
using UnityEngine;

// Zoom of the world map camera (pinch, or keypad +/-); MapController.Scale follows the zoom.
public class GlobalZoom : MonoBehaviour
{
    public float ZoomSpeed = 0.01f;
    public float MinZoom = 0.6f;
    public float MaxZoom = 1.5f;

    private MapController map;
    private float normalSize;
    private float zoom = 1f;

    void Start()
    {
        Init();
    }

    void Init()
    {
        // Whichever of Start or ResetZoom runs first reads normalSize; later calls keep it, so a
        // zoomed size never becomes the base.
        if (map != null) return;
        map = GetComponent<MapController>();
        normalSize = map.GlobalMapCamera.orthographicSize;
    }

    public void ResetZoom()
    {
        Init();
        zoom = 1f;
        map.GlobalMapCamera.orthographicSize = normalSize;
        map.Scale = zoom;
    }

    void Update()
    {
        if (Input.touchCount == 2)
        {
            map.MapScroll.StopMovement();
            map.MapScroll.enabled = false;
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            float prevDistance = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float distance = (touchZero.position - touchOne.position).magnitude;
            // Fingers spreading from 200 to 220 pixels give 1 + (200 - 220) * 0.01 = 0.8, a
            // smaller size, so the view zooms in.
            SetZoom(zoom + (prevDistance - distance) * ZoomSpeed);
        }
        else if (Input.touchCount <= 1)
        {
            map.MapScroll.enabled = true;
            // At the default speed this steps 0.1 per frame while held.
            if (Input.GetKey(KeyCode.KeypadMinus))
                SetZoom(zoom + ZoomSpeed * 10f);
            else if (Input.GetKey(KeyCode.KeypadPlus))
                SetZoom(zoom - ZoomSpeed * 10f);
        }
    }

    void SetZoom(float value)
    {
        // For example, 1.6 becomes 1.5.
        zoom = Mathf.Clamp(value, MinZoom, MaxZoom);
        map.GlobalMapCamera.orthographicSize = normalSize * zoom;
        map.SetScale(zoom);
    }
}
