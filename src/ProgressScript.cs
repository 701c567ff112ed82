/*
 * Shows or hides a timer text and a build animation together, and writes a given time string into
 * the timer.
 */
using UnityEngine;

public class ProgressScript : MonoBehaviour {

    public TextMesh TimerLabel;
    public GameObject BuildAnim;

	// Use this for initialization
	void Start () {
		
	}

    public void SetVisible(bool value)
    {
        if (value)
        {
            TimerLabel.gameObject.SetActive(true);
            BuildAnim.SetActive(true);
        }
        else
        {
            TimerLabel.gameObject.SetActive(false);
            BuildAnim.SetActive(false);
        }
    }

    public void SetProgress(float value)
    {
    }

    public void SetTime(string timer)
    {
        // No text is written when TimerLabel is unassigned.
        if (TimerLabel != null)
        {
            TimerLabel.text = timer;
        }
    }
}
