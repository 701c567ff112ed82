/*
 * Zooms the capital camera by pinch or keypad keys, keeping its orthographic size between MinZoom
 * and MaxZoom and starting at NormalZoom. Each change also sets CapitalMap.Scale and ScaleY from
 * the ratio NormalZoom / size and passes the size to the sky camera. During a pinch the ScrollRect
 * is stopped and disabled so that dragging does not pan the map; it is re-enabled once one or no
 * finger remains. Nothing happens while the tutorial runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CapitalZoom : MonoBehaviour
{

    public ScrollRect ScrollObject;

    public float CameraSpeed = 4;
    public static float MinZoom = 3;
    public static float MaxZoom = 4.5f;
    public static float NormalZoom = 3.65f;

    float ZoomCooficient = 1.15f;
    float ZoomCooficientY = 1.05f;

    Camera ZoomCamera;

    public bool CustomCoof = false;
    SkyCamera skyCamera;

    void Start()
    {
        ZoomCamera = Interface.Instance.CapitalCamera.GetComponent<Camera>();
        ZoomCamera.orthographicSize = NormalZoom;
        skyCamera = Interface.Instance.skyCameraCapital;
    }

    /// <summary>
    /// Maps the current size to 0 at MinZoom and 1 at MaxZoom, e.g. size 3.75 gives 0.75 / 1.5 =
    /// 0.5.
    /// </summary>
    public float GetZeroOneZoom()
    {
        float lenth = MaxZoom - MinZoom;
        float backLen = ZoomCamera.orthographicSize - MinZoom;
        float coof = backLen / lenth;
        return coof;
    }


    void Update()
    {
        if (TutorialEngine.InProgress)
            return;

        if (Input.touchCount == 2)
        {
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

            // Spreading fingers makes deltaMagnitudeDiff negative and dstTime positive, so the
            // size shrinks and the view zooms in; the step scales with frame time.
            float dstTime = deltaMagnitudeDiff * -CameraSpeed * Time.deltaTime;
            float newOrth = ZoomCamera.orthographicSize - dstTime;
            newOrth = Mathf.Clamp(newOrth, MinZoom, MaxZoom);

            // At NormalZoom the ratio is 1, giving Scale 1/1.15 and ScaleY 1/1.05; at MinZoom 3
            // the ratio is about 1.22.
            float scaleVal = NormalZoom / newOrth;
            CapitalMap.Scale = scaleVal / ZoomCooficient;
            CapitalMap.ScaleY = scaleVal / ZoomCooficientY;

            ZoomCamera.orthographicSize = newOrth;
            skyCamera.SetNormilizedTarget( MinZoom, MaxZoom, newOrth);
        }
        else if (Input.touchCount <= 1)
        {
            ScrollObject.enabled = true;

            // Keypad minus lowers the size by 0.4 per frame at the default speed, and plus raises
            // it by the same; unlike the pinch, this does not depend on frame time.
            if (Input.GetKey(KeyCode.KeypadMinus))
            {
                float dstTime = CameraSpeed * 0.1f;
                float newOrth = ZoomCamera.orthographicSize - dstTime;
                newOrth = Mathf.Clamp(newOrth, MinZoom, MaxZoom);

                float scaleVal = NormalZoom / newOrth;
                CapitalMap.Scale = scaleVal / ZoomCooficient;
                CapitalMap.ScaleY = scaleVal / ZoomCooficientY;

                ZoomCamera.orthographicSize = newOrth;
                skyCamera.SetNormilizedTarget(MinZoom, MaxZoom, newOrth);
            }
            else if (Input.GetKey(KeyCode.KeypadPlus))
            {
                float dstTime = -CameraSpeed * 0.1f;
                float newOrth = ZoomCamera.orthographicSize - dstTime;
                newOrth = Mathf.Clamp(newOrth, MinZoom, MaxZoom);

                float scaleVal = NormalZoom / newOrth;
                CapitalMap.Scale = scaleVal / ZoomCooficient;
                CapitalMap.ScaleY = scaleVal / ZoomCooficientY;

                ZoomCamera.orthographicSize = newOrth;
                skyCamera.SetNormilizedTarget(MinZoom, MaxZoom, newOrth);
            }
        }
    }

}
