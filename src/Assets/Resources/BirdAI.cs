using UnityEngine;

// Bird that flies over the world map to Target and goes back to its pool there.
public class BirdAI : MonoBehaviour
{
    public Vector3 Target;
    public float Speed = 60f;

    void Update()
    {
        Face(Target);
        transform.position = Vector3.MoveTowards(transform.position, Target, Speed * Time.deltaTime);
        if (transform.position == Target)
            gameObject.SetActive(false);
    }

    // The sprite looks to the right; mirror it when moving left.
    void Face(Vector3 target)
    {
        Vector3 scale = transform.localScale;
        if ((target.x < transform.position.x && scale.x > 0f) || (target.x > transform.position.x && scale.x < 0f))
        {
            scale.x = -scale.x;
            transform.localScale = scale;
        }
    }
}
