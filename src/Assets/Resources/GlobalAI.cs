using UnityEngine;

// Cart that drives along Path over the world map and goes back to its pool at the end.
public class GlobalAI : MonoBehaviour
{
    public Vector3[] Path;
    public float Speed = 40f;
    private int nextPoint;

    void OnEnable()
    {
        nextPoint = 0;
        if (Path != null && Path.Length > 0)
        {
            transform.position = Path[0];
            nextPoint = 1;
        }
    }

    void Update()
    {
        if (Path == null || nextPoint >= Path.Length)
        {
            gameObject.SetActive(false);
            return;
        }
        Vector3 target = Path[nextPoint];
        Face(target);
        transform.position = Vector3.MoveTowards(transform.position, target, Speed * Time.deltaTime);
        if (transform.position == target)
            nextPoint++;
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
