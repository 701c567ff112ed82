/*
 * Serializable map asset: size, placement values and a flat list of hexes, each a type at an X, Y
 * coordinate.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HexInfos
{
    public int HexType;
    public int X;
    public int Y;
}

[System.Serializable]
public class DefMapObject: ScriptableObject
{
    public int Width;
    public int Height;
    public Vector3 Scale;
    public Vector3 NewPos;
    public float Rotation;
    public List<HexInfos> MapMatrix = new List<HexInfos>();
}
