using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Analytics: game events and the player's properties, recorded through Analytics.CustomEvent.
/// </summary>
public static class GameAnalityc
{
    private static readonly Dictionary<string, object> userProps = new Dictionary<string, object>();

    public static void SendEvent(string eventName)
    {
        SendEvent(eventName, new Dictionary<string, object>());
    }

    /// <summary>withUserProps: the player's properties go with the event.</summary>
    public static void SendEvent(string eventName, bool withUserProps)
    {
        Dictionary<string, object> data = withUserProps ? new Dictionary<string, object>(userProps) : new Dictionary<string, object>();
        SendEvent(eventName, data);
    }

    public static void SendEvent(string eventName, Dictionary<string, object> data)
    {
        Analytics.CustomEvent(eventName, data);
    }

    /// <summary>Adds to a counting property (battles, purchases …).</summary>
    public static void ChangeUserProps(string prop, int delta)
    {
        object value;
        int current = userProps.TryGetValue(prop, out value) ? (int)value : 0;
        userProps[prop] = current + delta;
    }

    /// <summary>Takes the player's state into the properties and records them.</summary>
    public static void UpdateUserProps()
    {
        userProps["level"] = Player.Level;
        userProps["exp"] = Player.Exp;
        userProps["gold"] = Player.Gold;
        userProps["provision"] = Player.Provision;
        userProps["donate_currency"] = Player.DonateCurrency;
        userProps["island_id"] = Player.IslandID;
        SendEvent("User_Props", new Dictionary<string, object>(userProps));
    }
}
