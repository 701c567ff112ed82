/*
 * Holds the Image used as a fill bar and a SetProgress method that takes a float value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {
    public Image FillBar;

    public void SetProgress(float value)
    {
    }
}
