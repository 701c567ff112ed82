using UnityEngine;
using UnityEngine.UI;

public class DefSaveActivator : MonoBehaviour {

    Button button;

	// Use this for initialization
	void Start () {
        button = (Button)GetComponent(typeof(Button));
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        // Checked every physics step, so the button turns on as soon as a squad exists.
        button.interactable = BattleController.Instance.MySquads.Count > 0;
	}
}
