/*
 * Component holding a scene object's integer X and Y cell coordinates.
 */
using UnityEngine;

public class CellInfo : MonoBehaviour
{
    public int X;
    public int Y;
}
