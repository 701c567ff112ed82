using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

/// <summary>
/// Logging: writes to the console and keeps the last lines in a buffer that the support request sends.
/// </summary>
public static class LogController
{
    public enum LogType
    {
        Info,
        Warning,
        Error,
        Exception
    }

    private const int BUFFER_LINES = 100;
    private static readonly Queue<string> buffer = new Queue<string>();
    private static readonly Stopwatch timer = new Stopwatch();

    /// <summary>The last logged lines, oldest first.</summary>
    public static string LogBufffer
    {
        get
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in buffer)
            {
                text.Append(line).Append('\n');
            }
            return text.ToString();
        }
    }

    public static void Log(object message, LogType type = LogType.Info)
    {
        string line = "[" + type + "] " + message;
        if (buffer.Count >= BUFFER_LINES)
        {
            buffer.Dequeue();
        }
        buffer.Enqueue(line);

        if (type == LogType.Info)
        {
            UnityEngine.Debug.Log(line);
        }
        else
        {
            UnityEngine.Debug.LogWarning(line);
        }
    }

    public static void BugReport(string message)
    {
        Log(message, LogType.Error);
    }

    /// <summary>True (and a bug report) when the object is missing.</summary>
    public static bool CheckNullReport(object obj, string message)
    {
        UnityEngine.Object unityObject = obj as UnityEngine.Object;
        bool isNull = obj == null || (unityObject is UnityEngine.Object && unityObject == null);
        if (isNull)
        {
            BugReport(message);
        }
        return isNull;
    }

    public static void StartTimer()
    {
        timer.Reset();
        timer.Start();
    }

    /// <summary>Milliseconds since StartTimer.</summary>
    public static long EndTimer()
    {
        timer.Stop();
        return timer.ElapsedMilliseconds;
    }
}
