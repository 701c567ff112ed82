using UnityEngine;

/// <summary>
/// Every member is empty, so attaching this or calling AssignCamera has no effect.
/// </summary>
public class CameraFinder : MonoBehaviour
{
    public CameraFinder()
    {
    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnEnable()
    {
    }

    public void AssignCamera(UnityEngine.Camera cam)
    {
        
    }
}
