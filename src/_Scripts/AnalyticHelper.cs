/*
 * Sends a named analytics custom event, copying the string-valued data into the object-valued
 * dictionary the Analytics API takes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class AnalyticHelper
{
    public static void SendEvent(string EventName, Dictionary<string, string> EventData)
    {
        Dictionary<string, object> sendingEventData = new Dictionary<string, object>();
        foreach (KeyValuePair<string, string> entry in EventData)
        {
            sendingEventData.Add(entry.Key, entry.Value);
        }
        Analytics.CustomEvent(EventName, sendingEventData);
    }
}
