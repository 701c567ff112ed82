using UnityEngine;

// Highlight circle under a city on the world map: spins while the city can be captured.
public class CityCircle : MonoBehaviour
{
    public float RotationSpeed = 30f;
    private bool isRotating;

    public void SetRotation(bool rotate)
    {
        isRotating = rotate;
    }

    public void setColor(Color color)
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
            sprite.color = color;
    }

    void Update()
    {
        if (isRotating)
            transform.Rotate(0f, 0f, RotationSpeed * Time.deltaTime);
    }
}
