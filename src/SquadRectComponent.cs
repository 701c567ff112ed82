using UnityEngine;

// Placement rectangle drawn under a squad before the battle starts.
public class SquadRectComponent : MonoBehaviour
{
    public Squad SquadReference;
}
