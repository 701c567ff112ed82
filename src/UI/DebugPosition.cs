using UnityEngine;

public class DebugPosition : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Logs every frame while the button is held, not once per click.
        if(Input.GetMouseButton(0))
        {
            LogController.Log(transform.localPosition, LogController.LogType.Info);
        }
	}
}
