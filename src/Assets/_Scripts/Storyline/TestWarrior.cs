/*
 * Moves the object toward random points with x in -8..8 and y in -6..6; each physics step lerps
 * from the current position by a fraction that grows by 0.001 per step, so the motion speeds up,
 * and once within 0.1 units a new target is picked.
 */
using UnityEngine;

public class TestWarrior : MonoBehaviour
{
    private Vector3 CurrentTarget;
    private float MoveProgress;

    void Start()
    {
        CurrentTarget = new Vector3(Random.Range(-8f, 8f), Random.Range(-6f, 6f), 0f);
    }

    void FixedUpdate()
    {
        float dist = Vector2.Distance(this.transform.localPosition, CurrentTarget);
        if (dist <= 0.1f)
        {
            MoveProgress = 0;
            CurrentTarget = new Vector3(Random.Range(-8f, 8f), Random.Range(-6f, 6f), 0f);
        }
        else
        {
            MoveProgress += 0.001f;
            Vector3 NewPos = Vector3.Lerp(this.transform.localPosition, CurrentTarget, MoveProgress);
            this.transform.localPosition = NewPos;
        }
    }
}
