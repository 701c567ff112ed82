using System;
using UnityEngine;

/// <summary>
/// Server time: set from the timestamps of the server's answers, running on with the real clock between them.
/// </summary>
public static class TimeController
{
    public enum TimeFormat
    {
        HOURS
    }

    public static readonly WaitForSeconds WaitOneSecond = new WaitForSeconds(1f);

    private static int serverTimestamp;
    private static float setAt;

    /// <summary>Unix time of the server, in seconds.</summary>
    public static int ServerTime
    {
        get { return serverTimestamp + (int)(Time.realtimeSinceStartup - setAt); }
        set
        {
            serverTimestamp = value;
            setAt = Time.realtimeSinceStartup;
        }
    }

    public static TimeSpan GetTimeSpan(int seconds)
    {
        return TimeSpan.FromSeconds(seconds);
    }

    /// <summary>HOURS: "hh:mm:ss" with the hours counted in full (a negative span shows as zero).</summary>
    public static string TSToString(TimeSpan time, TimeFormat format)
    {
        if (time.Ticks < 0)
        {
            time = TimeSpan.Zero;
        }
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
