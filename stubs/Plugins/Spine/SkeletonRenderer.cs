// Replacement for the Spine-Unity runtime: SkeletonRenderer (global namespace, as the scripts use it). Renders nothing.
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    // Project addition: marks the example skeletons the battle scene lays out.
    public bool Example;
}
