/*
 * Aims an arrow from the global map camera toward a target: UpdatePosition turns it about Z to
 * face the target in the XY plane, then moves it, at z 10, to where a 2D ray from the camera first
 * hits the masked layers.
 */
using UnityEngine;

public class MagicArrow : MonoBehaviour
{
    public Camera GlobalMapCamera;
    public LayerMask Mask;

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    public void UpdatePosition ( Vector3 nextPosition ) {

        var myPosition = GlobalMapCamera.transform.position;
        Vector2 nextDir = new Vector2(nextPosition.x - myPosition.x, nextPosition.y - myPosition.y);
        float angle = Vector2.Angle(nextDir, new Vector2(0, 1));

        // Vector2.Angle is unsigned, so negating by the sign of X makes targets on the right turn
        // clockwise; a target straight to the right gives -90.
        float sign = -Mathf.Sign(nextDir.x) * angle;

        var rot = transform.localRotation;
        rot.eulerAngles = new Vector3(0, 0, sign);
        transform.localRotation = rot;

        var hit = Physics2D.Raycast(GlobalMapCamera.transform.position, nextDir, 400, Mask);

        Vector3 v3 = hit.point;
        v3.z = 10;
        transform.position = v3;
    }

    public void SetVisible ( bool value ) {
        gameObject.SetActive(value);
    }
}
