using UnityEngine;

// Point of the battle map where an enemy squad enters.
public class GenerationPoint : MonoBehaviour
{
    /// <summary>
    /// Army data of the enemy squad that enters at this point.
    /// </summary>
    public ArmyInfo SquadInfo;
}
