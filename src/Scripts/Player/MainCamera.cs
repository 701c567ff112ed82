using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public static MainCamera Instance;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Runs in Start, after every Awake. FindObjectsOfType skips inactive objects, so those
        // never receive the camera.
        var cameraDep = FindObjectsOfType<CameraFinder>();
        foreach (var economyCameraLeft in cameraDep) economyCameraLeft.AssignCamera(Camera.main);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
