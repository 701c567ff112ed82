/*
 * Collects key/value pairs into a Unity WWWForm and also keeps a running "key:value;" text and a
 * list of distinct "key:value" entries for the same pairs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Message
{
    public WWWForm Form;
    public string debug_text = string.Empty;
    public List<string> DataForm = new List<string>();

    public Message()
    {
        Form = new WWWForm();
    }

    public void Add(string key, int value)
    {
        Add(key, value.ToString());
    }

    public void Add(string key, string value)
    {
        Form.AddField(key, value);
        debug_text += key + ":" + value + ";";
        // A repeated pair is still added to Form and to debug_text; only DataForm skips it.
        if (!DataForm.Contains(key + ":" + value))
            DataForm.Add(key + ":" + value);
    }

    public override string ToString()
    {
        return debug_text;
    }
}
