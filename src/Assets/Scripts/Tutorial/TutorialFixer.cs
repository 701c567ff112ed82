using UnityEngine;

// Keeps the last step of the first-session tutorial on the device.
public static class TutorialFixer
{
    private const string KEY = "TutorialLastClientStep";

    public static int LastClientStep
    {
        get
        {
            return PlayerPrefs.GetInt(KEY, -1);
        }
    }

    public static void SaveStep(int step)
    {
        PlayerPrefs.SetInt(KEY, step);
    }
}
