/*
 * Keeps a list of named key-bound actions registered through AddCheat. Each frame it runs every
 * action whose key went down that frame, logging the cheat's name first. The last instance to wake
 * becomes the static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug cheats bound to keys: a registered cheat runs when its key is pressed.
/// </summary>
public class CheatManager : MonoBehaviour
{
    private class Cheat
    {
        public string Name;
        public KeyCode Key;
        public Action Action;
    }

    public static CheatManager Instance;

    private readonly List<Cheat> cheats = new List<Cheat>();

    void Awake()
    {
        Instance = this;
    }

    public void AddCheat(string name, KeyCode key, Action action)
    {
        cheats.Add(new Cheat { Name = name, Key = key, Action = action });
    }

    void Update()
    {
        // Cheats that share a key all run on the same press, in the order they were registered.
        foreach (Cheat cheat in cheats)
        {
            if (Input.GetKeyDown(cheat.Key))
            {
                LogController.Log("Cheat: " + cheat.Name, LogController.LogType.Info);
                cheat.Action();
            }
        }
    }
}
