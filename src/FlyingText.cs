/*
 * Hides and then destroys its own game object 0.8 seconds after it starts.
 */
using UnityEngine;

public class FlyingText : MonoBehaviour
{
    void Start()
    {
        Invoke("Hide", 0.8f);
    }

    void Update()
    {
	
    }
    void Hide()
    {
        gameObject.SetActive(false);
        Destroy(this.gameObject);
    }
}
