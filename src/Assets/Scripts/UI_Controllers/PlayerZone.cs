/*
 * Singleton that places and shapes a rectangular zone marker on the battle map. SetParameters
 * stores the target position and applies scale and rotation to ZoneRect. SetPosition then reads
 * that stored target as fractions across the hex map's extent, so SetParameters must run first.
 * SetDefPlayerPosition instead moves the marker to a fixed point.
 */
using UnityEngine;

public class PlayerZone : MonoBehaviour
{
    public float PVP_ZoneWidth;
    public GameObject ZoneRect;
    public static PlayerZone Instance;

    public Vector3 TargetPosition;
    public float RotationZ;
    
    void Awake()
    {
        Instance = this;
    }

    public void SetParameters(Vector2 scale, Vector3 pos, float rotation)
    {
        // Kept as fractions of the map extent rather than world coordinates; SetPosition turns it
        // into a world position later.
        TargetPosition = pos;
        ZoneRect.transform.localScale = scale;
        Quaternion temp = Quaternion.identity;
        // The 90 degrees on x tips the rect flat onto the ground, so the given angle turns it on
        // the map plane.
        temp.eulerAngles = new Vector3(90, 0,
            rotation);
        ZoneRect.transform.localRotation = temp;
        // Reads back the y component of the rotation Unity stores, not the value that was passed
        // in.
        RotationZ = ZoneRect.transform.localRotation.eulerAngles.y;
    }
    
    #region PVP visual element
    public void SetPosition()
    {
        if (MainController.Instance.MapMode == 0)
        {
            Vector3 TopLeft = Vector3.zero;
            // Corner hex (0,0) gives the minimum; GetHexPos(true, true) gives the opposite corner
            // used as the maximum.
            TopLeft = BattleMap.Instance.GetHexPos(0, 0);

            float MinX = TopLeft.x;
            float MinZ = TopLeft.z;

            TopLeft = BattleMap.Instance.GetHexPos(true, true);
            float MaxX = TopLeft.x;
            float MaxZ = TopLeft.z;

            Vector3 finalPos = Vector3.zero;
            // Linear interpolation, e.g. MinX 0, MaxX 20, TargetPosition.x 0.5 gives x 10; y stays
            // 0.
            finalPos.x = MinX + TargetPosition.x *(MaxX-MinX);
            finalPos.z = MinZ + TargetPosition.z * (MaxZ- MinZ);
            ZoneRect.transform.position = finalPos;
        }
    }

    public void SetDefPlayerPosition()
    {
        Vector3 finalPos = Vector3.zero;
        finalPos.x = 14.9f;
        finalPos.z = 12.4f;
        ZoneRect.transform.position = finalPos;        
    }
    #endregion

}
