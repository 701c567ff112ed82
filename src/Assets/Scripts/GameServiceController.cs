using UnityEngine;

/// <summary>
/// Game-service step of the login (sign-in, then the account login goes on whatever the answer),
/// achievements and the rate-us prompt.
/// </summary>
public class GameServiceController : MonoBehaviour
{
    public static GameServiceController _instance;

    /// <summary>The rate-us prompt; its buttons call RateNow / RateLater.</summary>
    public GameObject RateUsWindow;
    public int MaxRateUsPrompts = 3;

    private const string RATED_KEY = "RateUsDone";
    private const string PROMPTS_KEY = "RateUsShown";

    void Awake()
    {
        _instance = this;
        RateUsWindow.SetActive(false);
    }

    public void LoginToGameService()
    {
        Social.localUser.Authenticate(success =>
        {
            LogController.Log("Game service sign-in: " + (success ? "ok" : "failed"), LogController.LogType.Info);
            ServerController.Instance.ConnectPhase2();
        });
    }

    /// <summary>Reports the achievement once its condition holds; a reported one is remembered.</summary>
    public void CheckAchievment(Achievements.AchieventsType type, bool isReached)
    {
        string key = "Achievement_" + type;
        if (!isReached || PlayerPrefs.GetInt(key, 0) == 1)
        {
            return;
        }
        Social.ReportProgress(type.ToString(), 100.0, success =>
        {
            if (success)
            {
                PlayerPrefs.SetInt(key, 1);
            }
        });
    }

    /// <summary>Asks for a rating, unless the player rated already or was asked MaxRateUsPrompts times.</summary>
    public void CheckRateUs()
    {
        int shown = PlayerPrefs.GetInt(PROMPTS_KEY, 0);
        if (PlayerPrefs.GetInt(RATED_KEY, 0) == 1 || shown >= MaxRateUsPrompts)
        {
            return;
        }
        PlayerPrefs.SetInt(PROMPTS_KEY, shown + 1);
        RateUsWindow.SetActive(true);
    }

    public void RateNow()
    {
        PlayerPrefs.SetInt(RATED_KEY, 1);
        RateUsWindow.SetActive(false);
        Application.OpenURL(ServerController.AppMarketUrl);
    }

    public void RateLater()
    {
        RateUsWindow.SetActive(false);
    }
}
