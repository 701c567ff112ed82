/*
 * Zooms a map with a two-finger pinch or the keypad plus and minus keys, clamping the scale to a
 * range that depends on the map type. On the global map it sets the map's scale, normalizes its
 * position and scales ZoomObject; otherwise it passes the scale to CapitalMap. Every new scale is
 * computed from ZoomObject's current x scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinchZoom : MonoBehaviour {

    public GameObject ZoomObject;
    public ScrollRect ScrollObject;
    public MapController Map;
    public bool GlobalMap;

    public float orthoZoomSpeed = 0.5f;
    /*
     * scale=0.25 => 2 times zoom
     * scale=0.5 => 1 times zoom
     * scale=0.7 => 0.53 times zoom
     */
    private float MinZoom = 0.25f;
    private float MaxZoom = 0.7f;
    private float DefautZoom = 0.5f;

	void Start () {
        // The capital map switches to a 0.5 to 1 range and starts at scale 1, while the global map
        // starts at DefautZoom.
        if (GlobalMap)
        {
            Map.Scale = DefautZoom;
        }
        else
        {
            MinZoom = 0.5f;
            MaxZoom = 1f;
            CapitalMap.Instance.SetScale(1f);
        }
	}
    public void SetDefautScale()
    {
        // Resets the global map to DefautZoom, normalizing through MapController.Instance.
        float scale = DefautZoom;
        Map.Scale = scale;
		MapController.Instance.NormalizeMapPosition();
        ZoomObject.transform.localScale = new Vector3(scale, scale, 1);
    }

    void Update()
    {
        if (Input.touchCount == 2)
        {
            // The scroll view is stopped and disabled during a pinch; it is re-enabled once one or
            // no finger remains, while three or more touches leave it as it is.
            ScrollObject.StopMovement();
            ScrollObject.enabled = false;
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            float Temp1 = deltaMagnitudeDiff * orthoZoomSpeed * Time.deltaTime;// разница в дистанции * скорость зума * время между фреймом

            // Fingers moving together give a positive difference and lower the scale; e.g. a
            // distance going from 300 to 280 with speed 0.5 and deltaTime 0.02 gives 20 × 0.5 ×
            // 0.02 = 0.2, so 0.5 becomes 0.3, inside the global range.
            float Scale = ZoomObject.transform.localScale.x - Temp1;//новый скаль

            Scale = Mathf.Clamp(Scale, MinZoom, MaxZoom);
            if (GlobalMap)
            {
                Map.Scale = Scale;
				Map.NormalizeMapPosition();
                ZoomObject.transform.localScale = new Vector3(Scale, Scale, 1);// задаём скаль
            }
            else
            {
                CapitalMap.Instance.SetScale(Scale);
            }
        }
        else if (Input.touchCount <= 1)
        {
            ScrollObject.enabled = true;
            if (Input.GetKey(KeyCode.KeypadMinus))
            {
                // Each frame the key is held lowers the scale by orthoZoomSpeed × 0.1, which is
                // 0.05 with the default speed.
                float Temp1 = orthoZoomSpeed * 0.1f;
                float Scale = ZoomObject.transform.localScale.x - Temp1;//новый скаль
                Scale = Mathf.Clamp(Scale, MinZoom, MaxZoom);
                if (GlobalMap)
                {
                    Map.Scale = Scale;
					MapController.Instance.NormalizeMapPosition();
                    ZoomObject.transform.localScale = new Vector3(Scale, Scale, 1);// задаём скаль
                }
                else
                {
                    CapitalMap.Instance.SetScale(Scale);
                }
            }
            if (Input.GetKey(KeyCode.KeypadPlus))
            {
                // The step is negative, so plus raises the scale by the same amount.
                float Temp1 = -orthoZoomSpeed * 0.1f;
                float Scale = ZoomObject.transform.localScale.x - Temp1;//новый скаль
                Scale = Mathf.Clamp(Scale, MinZoom, MaxZoom);
                if (GlobalMap)
                {
                    Map.Scale = Scale;
                    Map.NormalizeMapPosition();
                    ZoomObject.transform.localScale = new Vector3(Scale, Scale, 1);// задаём скаль
                }
                else
                {
                    CapitalMap.Instance.SetScale(Scale);
                }
            }
        }
    }
}
