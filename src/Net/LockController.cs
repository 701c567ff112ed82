/*
 * Shows or hides the objects of each lockable feature. A feature counts as locked while the
 * tutorial runs or while the player's level is below its UnlockLevel. The static helpers reach the
 * one instance through Instance.Get and re-apply either one feature or every entry in LockObjects.
 * A type not yet in the list is added on its first request with the default UnlockLevel of 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Features that stay locked during the tutorial and below a player level: their objects are hidden while locked.
/// </summary>
public class LockController : MonoBehaviour
{
    [Serializable]
    public class LockObject
    {
        public enum LockObjectType
        {
            DailyBonus,
            Raid
        }

        public LockObjectType Type;
        public int UnlockLevel = 1;
        /// <summary>Objects shown only while the feature is unlocked.</summary>
        public List<GameObject> Targets = new List<GameObject>();

        public bool IsLocked()
        {
            // Both checks are read again on every call, so Apply has to run again after the
            // tutorial ends or the level rises before the targets appear.
            return TutorialEngine.InProgress || Player.Level < UnlockLevel;
        }

        public void Apply()
        {
            bool unlocked = !IsLocked();
            foreach (GameObject target in Targets)
            {
                // SetActiveSafe skips null targets and objects that are already in the wanted
                // state.
                target.SetActiveSafe(unlocked);
            }
        }
    }

    public static Singleton<LockController> Instance = new Singleton<LockController>();

    public List<LockObject> LockObjects = new List<LockObject>
    {
        new LockObject { Type = LockObject.LockObjectType.DailyBonus },
        new LockObject { Type = LockObject.LockObjectType.Raid }
    };

    public LockObject GetLockObject(LockObject.LockObjectType type)
    {
        LockObject lockObject = LockObjects.Find(l => l.Type == type);
        if (lockObject == null)
        {
            // A missing type gets a default entry with UnlockLevel 1 and no targets, so lookups
            // never return null but applying it changes nothing.
            lockObject = new LockObject { Type = type };
            LockObjects.Add(lockObject);
        }
        return lockObject;
    }

    public static void CheckLockedByID(LockObject.LockObjectType type)
    {
        Instance.Get.GetLockObject(type).Apply();
    }

    public static void CheckAllLocked()
    {
        foreach (LockObject lockObject in Instance.Get.LockObjects)
        {
            lockObject.Apply();
        }
    }
}
