/*
 * Orders squads by distance from the first enemy squad, farthest first, for sorting calls that
 * take an IComparer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SquadDistanceComparer : IComparer<Squad>
{
    public int Compare(Squad sq1, Squad sq2)
    {
        // This reads index 0, so at least one enemy squad must exist.
        Vector3 castlePosition = BattleController.Instance.EnemySquads[0].transform.position;

        if(Vector3.Distance(castlePosition, sq1.transform.position) > Vector3.Distance(castlePosition, sq2.transform.position))
        {
            // A farther sq1 returns -1, placing it before sq2.
            return -1;
        }
        else if(Vector3.Distance(castlePosition, sq1.transform.position) == Vector3.Distance(castlePosition, sq2.transform.position))
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
}
