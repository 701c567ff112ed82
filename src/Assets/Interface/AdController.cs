using System;

/// <summary>
/// Rewarded video ads: the reward is given only when the ad network reports the ad as completed.
/// </summary>
public static class AdController
{
    public static bool CheckADInCache()
    {
        return AdNetwork.IsReady;
    }

    public static void ShowAD(Action onRewarded)
    {
        AdNetwork.Show(onRewarded, () => LogController.Log("Ad not shown, no reward", LogController.LogType.Warning));
    }
}
