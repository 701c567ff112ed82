// Stand-in for the ad network: no ads are served here, so an ad never completes.
using System;

public static class AdNetwork
{
    public static bool IsReady
    {
        get { return false; }
    }

    public static void Show(Action onCompleted, Action onFailed)
    {
        onFailed();
    }
}
