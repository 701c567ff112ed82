/*
 * Component giving a scene object a reference to one TextMesh label.
 */
using UnityEngine;

public class DebugCell : MonoBehaviour
{
    public TextMesh Label;
}
