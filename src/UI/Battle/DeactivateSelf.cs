using UnityEngine;

public class DeactivateSelf : MonoBehaviour {

    public float Time = 0;

	// Use this for initialization
	void Start () {
        // Zero means never hide; otherwise the object hides after Time seconds.
        if (Time == 0)
        {
            return;
        }

        Invoke("DeActivate", Time);
	}

    void DeActivate()
    {
        this.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
