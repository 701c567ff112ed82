using UnityEngine;

// The one-time hint of the battle map (squad placement); taps do not reach the map while it shows.
public class BuildingTutorial : MonoBehaviour
{
    public static Singleton<BuildingTutorial> THIS = new Singleton<BuildingTutorial>();

    public GameObject TutorPanel;

    private int StepID;
    private bool isShown;

    public bool IsPassRaycasts
    {
        get
        {
            // False while the panel shows, which callers use to keep taps off the map.
            return !isShown;
        }
    }

    public void StartTutor(int stepID)
    {
        // A completed step never shows again.
        if (OnlineBuffer.Instance.IsCompleteTutorialStep(stepID))
        {
            return;
        }
        StepID = stepID;
        isShown = true;
        TutorPanel.SetActive(true);
    }

    // The panel's close button: the step is done for good.
    public void EndTutor()
    {
        isShown = false;
        TutorPanel.SetActive(false);
        // Reports the StepID from the last StartTutor that showed the panel.
        ServerController.Instance.SetTutorialStep(StepID);
    }
}
