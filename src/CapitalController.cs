/*
 * Keeps the player's list of capital buildings and drives their completion. Once a second outside
 * battle, CheckAndFinishBuildings finds buildings whose finish time has passed. It records each
 * one in PendingConfirmation under a "BuildingID.PlaceID" key and asks ServerController to finish
 * it. FinilazeBuildOrUpgrade later drops the entries whose building now has UpgradeTime at or
 * below zero, and plays the end effect for each map object registered under that key. The other
 * methods are linear lookups over BuildingList by type, place or dynamic id, income sums read from
 * BalanceController level stats, and placement rules for houses and windmills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CapitalController : MonoBehaviour
{
    public static CapitalController Instance;
    /// <summary>
    /// Time.time of the last completion check, which FixedUpdate compares against to run the check
    /// at most once per second.
    /// </summary>
    private float LastBuildingCheck = 0;

    public List<CapitalBuilding> BuildingList = new List<CapitalBuilding>();

    public CapitalBuilding currentActionBuilding;
    /// <summary>
    /// Reset and recounted on each completion check, so it holds how many buildings had a positive
    /// UpgradeTime during the last pass.
    /// </summary>
    int CurrentBuildProcessCount = 0;
    /// <summary>
    /// Building ids listed here may occupy several places, and IsUniqueBuilding treats every other
    /// id as unique.
    /// </summary>
    List<int> NotUniqueBuildings = new List<int>()
        {
            BuildingTypes.HOUSES,
            4,
            14,
            15,
            BuildingTypes.WINDMILL
        };

    /// <summary>
    /// Buildings sent to the server for finishing, keyed "BuildingID.PlaceID" (type 3 on place 2
    /// gives "3.2"), waiting for FinilazeBuildOrUpgrade to see their UpgradeTime drop to zero or
    /// below.
    /// </summary>
    public Dictionary<string, CapitalBuilding> PendingConfirmation = new Dictionary<string, CapitalBuilding>();
    /// <summary>
    /// Scratch list of keys to drop from PendingConfirmation; it is filled during the scan and
    /// applied afterwards.
    /// </summary>
    public List<string> PendingRemoval = new List<string>();

    /// <summary>
    /// Map objects keyed by GetKeyID; FinilazeBuildOrUpgrade looks them up with its own
    /// "BuildingID.PlaceID" key to play the end effect.
    /// </summary>
    public Dictionary<string, CapitalBuildingObject> capitalBuildingObjects = new Dictionary<string, CapitalBuildingObject>();

    void Awake()
    {
        Instance = this;
    }

    private void FixedUpdate()
    {
        if (!MainController.InBattle)
        {
            // Throttle so the finish check, and the server requests it may send, run at most once
            // per second of game time.
            if (Time.time - LastBuildingCheck >= 1.0f)
            {
                LastBuildingCheck = Time.time;
                CheckAndFinishBuildings();
            }
        }
    }

    public bool IsUniqueBuilding(int BuildingID)
    {
        return !NotUniqueBuildings.Contains(BuildingID);
    }

    /// <summary>
    /// Reports the start of a build to analytics and plays its sound; the level sent is the current
    /// action building's level, or 0 when that field is null.
    /// </summary>
    public static void BuildAnalitic()
    {
        int lvl = 0;
        int build_id = CapitalBuildingWindow.Instance.CurrentBuildID;

        if (Instance.currentActionBuilding != null)
        {
            lvl = Instance.currentActionBuilding.Level;
        }

        GameAnalityc.SendEvent("Building_Start", new Dictionary<string, object>()
        {
            { "building_id", build_id },
            { "building_level", lvl }
        });

        SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.BuildingStart);
    }

    public void FinilazeBuildOrUpgrade()
    {
        Debug.LogWarning("Finilizing build or upgrade");
        // Cleared at the start so that keys from a previous call are not removed a second time.
        if (PendingRemoval.Count > 0)
        {
            PendingRemoval.Clear();
        }

        LogController.Log("pending count:" + PendingConfirmation.Count, LogController.LogType.Info);

        foreach (KeyValuePair<string, CapitalBuilding> record in PendingConfirmation)
        {
            Debug.Log("Building: " + record.Key + " , pending removal");
        }

        // Each pending key is matched against every building, and a building whose UpgradeTime is
        // now zero or below counts as confirmed.
        foreach (KeyValuePair<string, CapitalBuilding> record in PendingConfirmation)
        {
            foreach (CapitalBuilding building in BuildingList)
            {
                string key = building.BuildingID + "." + building.PlaceID;
                if (record.Key == key)
                {
                    if (building.UpgradeTime <= 0)
                    {
                        PendingRemoval.Add(key);

                        if (capitalBuildingObjects.ContainsKey(key))
                        {
                            CapitalMap.Instance.BuildingEndFXRequest(capitalBuildingObjects[key]);
                            // The tutorial advances only while it sits on step 40, and only when a
                            // map object exists for the key.
                            if (TutorialEngine.Instance.CurrentStepID == 40)
                            {
                                TutorialEngine.Instance.TryNextStep();
                            }
                        }
                    }
                }
            }
        }

        // Removal is done after the loops because removing from a Dictionary while enumerating it
        // throws InvalidOperationException.
        foreach (string key in PendingRemoval)
        {
            if (PendingConfirmation.ContainsKey(key))
            {
                PendingConfirmation.Remove(key);
            }
        }
    }

    /// <summary>
    /// Duplicate keys are ignored, so the first object registered for a key stays.
    /// </summary>
    public void AddBuildingObject(CapitalBuildingObject obj)
    {
        if (!capitalBuildingObjects.ContainsKey(obj.GetKeyID()))
        {
            capitalBuildingObjects.Add(obj.GetKeyID(), obj);
        }
    }

    public void AddBuilding(CapitalBuilding building)
    {
        BuildingList.Add(building);
    }

    /// <summary>
    /// Returns the first building with this DynamicID, or null.
    /// </summary>
    public CapitalBuilding GetCapitalBuilding(int dynamic_id)
    {
        foreach (CapitalBuilding building in BuildingList)
        {

            if (building.DynamicID == dynamic_id)
            {
                return building;
            }

        }

        return null;
    }
    
    /// <summary>
    /// UpgradeTime is compared against TimeController.ServerTime, so a positive value is the time
    /// at which the build or upgrade ends.
    /// </summary>
    public void CheckAndFinishBuildings()
    {
        CurrentBuildProcessCount = 0;

        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.UpgradeTime > 0)
            {
                CurrentBuildProcessCount++;
                CapitalBuildingInfo info = BalanceController.Instance.GetCapitalBuilding(building.BuildingID);

                int after_seconds = building.UpgradeTime;
                if (TimeController.ServerTime > after_seconds)
                {
                    // Only buildings whose balance entry has IsDefault 0 or 1 are finished here;
                    // any other value skips them silently.
                    if (info.IsDefault == 0 || info.IsDefault == 1)
                    {
                        // Level 0 is finished through FinishCapitalBuilding, and a positive level
                        // goes through UpgradeCapitalBuildingFinish.
                        if (building.Level == 0)
                        {
                            LogController.Log("Finish Building: " + info.ID, LogController.LogType.Info);
                            string key = building.BuildingID + "." + building.PlaceID;
                            LogController.Log("Finish Key: " + key, LogController.LogType.Info);
                            // The guard keeps one entry per key when this check runs again before
                            // the server reply clears UpgradeTime.
                            if (!PendingConfirmation.ContainsKey(key))
                            {
                                PendingConfirmation.Add(key, building);
                            }
                            ServerController.Instance.FinishCapitalBuilding(building.DynamicID);
                        }
                        else if (building.Level > 0)
                        {
                            LogController.Log("Finish Upgrade" + info.ID, LogController.LogType.Info);
                            string key = building.BuildingID + "." + building.PlaceID;
                            if (!PendingConfirmation.ContainsKey(key))
                            {
                                PendingConfirmation.Add(key, building);
                            }
                            ServerController.Instance.UpgradeCapitalBuildingFinish(building.DynamicID);
                        }
                    }
                }
            }
        }

        // Builder status is refreshed after every pass, including passes where nothing is running.
        OnlineBuffer.Instance.builderController.UpdateBuildersStatus();
    }

    /// <summary>
    /// Returns the first building of the type in list order, ignoring place, or null if there is
    /// none.
    /// </summary>
    public CapitalBuilding GetBuilding(int building_type_id)
    {
        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == building_type_id)
            {
                return building;
            }
        }

        return null;
    }

    public int GetBuildingCount(int building_type_id)
    {
        int result = 0;

        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == building_type_id)
            {
                result++;
            }
        }

        return result;
    }
    
    /// <summary>
    /// Sums stat 1 of each house's current level from balance data; houses at level 0 add nothing,
    /// and a level missing from balance data is only logged.
    /// </summary>
    public int GetHousesIncome()
    {
        int result = 0;

        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == BuildingTypes.HOUSES)
            {
                CapitalBuildingInfo info = BalanceController.Instance.GetCapitalBuilding(building.BuildingID);
                if (building.Level > 0)
                {
                    CapitalBuildingLevel level = info.GetLevelInfo(building.Level);
                    if (level != null)
                    {
                        CapitalBuildingStat stat = level.GetStat(1);
                        if (stat != null)
                        {
                            result += stat.Value;
                        }
                    }
                    else
                    {
                        LogController.Log("Building in progress:" + building.BuildingID, LogController.LogType.Info);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Sums stat 2 of each windmill's level; unlike houses, level 0 is looked up too, and a missing
    /// level or stat adds nothing through the null-conditional.
    /// </summary>
    public int GetWindMillIncome()
    {
        int result = 0;

        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == BuildingTypes.WINDMILL)
            {
                CapitalBuildingInfo info = BalanceController.Instance.GetCapitalBuilding(building.BuildingID);
                CapitalBuildingLevel level = info.GetLevelInfo(building.Level);

                CapitalBuildingStat stat = level?.GetStat(2);
                if (stat != null)
                {
                    result += stat.Value;
                }
            }
        }

        return result;
    }

    public CapitalBuilding GetBuilding(int building_type_id, int place_id)
    {
        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == building_type_id && building.PlaceID == place_id)
            {
                return building;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Building id 1 always reports level 1. Unique types are found by type alone and the others by
    /// type and place, with 0 returned when no building matches.
    /// </summary>
    public int CheckBuildingLevel(int ID, int placeID, bool isUnique)
    {
        if (ID == 1)
        {
            return 1;
        }

        CapitalBuilding building = null;
        if (!isUnique)
        {
            building = GetBuilding(ID, placeID);
        }
        else
        {
            building = GetBuilding(ID);
        }

        if (building != null)
        {
            return building.Level;
        }


        return 0;
    }

    /// <summary>
    /// Houses unlock place by place: place 5 is always allowed, place 4 needs a house on 5, and
    /// places below 4 need one on 4. Windmills follow the same pattern: 6 is always allowed, 7
    /// needs one on 6, and places above 7 need one on 7. A house on place 6 returns false, and
    /// every other type returns true.
    /// </summary>
    public bool CanBuild(int buildID, int placeID)
    {
        if (buildID == BuildingTypes.HOUSES)
        {
            if ((placeID == 5) || (placeID == 4 && Instance.GetBuilding(BuildingTypes.HOUSES, 5) != null) ||
                (placeID < 4 && Instance.GetBuilding(BuildingTypes.HOUSES, 4) != null))
            {
                return true;
            }
            return false;
        }
        if (buildID == BuildingTypes.WINDMILL)
        {
            if ((placeID == 6) || (placeID == 7 && Instance.GetBuilding(BuildingTypes.WINDMILL, 6) != null) ||
                (placeID > 7 && Instance.GetBuilding(BuildingTypes.WINDMILL, 7) != null))
            {
                return true;
            }
            return false;
        }

        return true;
    }

    public bool HasBuilding(int building_type_id)
    {
        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == building_type_id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True only for a building of the type whose UpgradeTime is exactly 0; negative or future
    /// times do not count.
    /// </summary>
    public bool HasAlreadyBuilded(int building_type_id)
    {
        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == building_type_id && building.UpgradeTime == 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when any building of the type has reached at least the given level.
    /// </summary>
    public bool HasBuilding(int building_type_id, int building_level)
    {
        foreach (CapitalBuilding building in BuildingList)
        {
            if (building.BuildingID == building_type_id && building.Level >= building_level)
                return true;
        }
        return false;
    }

    public void ClearBuildings()
    {
        BuildingList.Clear();
    }
}
