/*
 * Downloads asset bundles through Unity's cache, reads text assets out of them and reports the
 * text through the static OnBundleLoaded callback. It keeps one island bundle, replaced on each
 * island download, and a dictionary of quest bundles keyed by the path they were downloaded from.
 * OpenResource builds the full path from Bundle_path and routes to OpenAsset or OpenQuestAsset. A
 * quest asset whose bundle isn't loaded yet is remembered, downloaded, and then opened by
 * OpenLastQuest once OnQuestPreloaded fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class BundleController : MonoBehaviour {

    public static string Bundle_path
    {
        get
        {
            // The path is built once from the server address and reused for the rest of the
            // process.
            if (string.IsNullOrEmpty(bundle_path))
            {
                bundle_path = MutableString.Start.Add(ServerController.Instance.CurIP(false)).Add("/bin/bundles/").Add("Android/").Build() ;
            }
            return bundle_path;
        }
    }

    static string bundle_path = string.Empty;

    public static BundleController Instance;

    /// <summary>
    /// This version is passed to both the cache check and LoadFromCacheOrDownload, so a bundle
    /// cached under another version counts as not cached.
    /// </summary>
    public int version = 0;

    public static Action<string> OnBundleLoaded;
    public static Action OnBundlePreloaded;
    public static Action OnQuestPreloaded;

    AssetBundle IslandBundle = null;
    AssetBundle QuestBundle = null;

    Dictionary<string, AssetBundle> QuestBundleList = new Dictionary<string, AssetBundle>();

    private void Awake()
    {
        Instance = this;
    }

    public void OpenResource(string bundle_name,string resource_name, BundleType Type)
    {
        string path = Bundle_path + bundle_name;

        if (Type == BundleType.Island)
            OpenAsset(path, resource_name);
        else
            OpenQuestAsset(path,resource_name);        
    }

    public bool CheckBundle(string bundle_name)
    {
        if (Caching.IsVersionCached(bundle_name, version))
        {
            return true;
        }
        else
        {           
            return false;
        }
    }
    /// <summary>
    /// Returns true as soon as the coroutine starts; the download result only arrives through the
    /// callbacks.
    /// </summary>
    public bool PreLoadBundle(string bundle_path, BundleType type,bool open_map_after_loading)
    {
        StartCoroutine(DownloadBundle(bundle_path, type, open_map_after_loading));
        return true;
    }

    public IEnumerator DownloadBundle(string bundle_path, BundleType TypeOfBundle,bool open_map_after_loading)
    {
        Interface.Instance.ServerLoading(true);   

        // Waits one frame at a time until Unity's cache system is ready.
        while (!Caching.ready)
        { 
            yield return null;
        }


        Debug.Log("start load: " + bundle_path);

        using (WWW www = WWW.LoadFromCacheOrDownload(bundle_path, version))
        {
            yield return www;
            if (www.error != null)
            {
                Interface.Instance.ServerLoading(false);
                // The loading indicator is hidden before throwing, and the exception ends the
                // coroutine without raising any callback.
                throw new Exception("WWW download had an error:" + www.error);
            }
            if (TypeOfBundle == BundleType.Island)
            {
                IslandBundle = www.assetBundle;
                LogController.Log("Asset bundle hash " + IslandBundle.GetHashCode(), LogController.LogType.Info);
            }
            else
            {
                // Downloading the same path again replaces the stored bundle instead of adding a
                // second entry.
                if (!QuestBundleList.ContainsKey(bundle_path))
                {
                    QuestBundleList.Add(bundle_path, www.assetBundle);
                    string[] names = www.assetBundle.GetAllAssetNames();
                    Debug.Log("Bundle: " + bundle_path + " added to list");
                }
                else
                {
                    QuestBundleList[bundle_path] = www.assetBundle;
                }
            }

            Debug.Log("Bundle" + bundle_path + "loaded");

            // Plain preloads raise OnBundlePreloaded. Loads meant to open straight away raise
            // OnQuestPreloaded, and only for quest bundles.
            if (!open_map_after_loading && OnBundlePreloaded != null)
                OnBundlePreloaded();

            if (open_map_after_loading && TypeOfBundle == BundleType.Quests)
            {
                if (OnQuestPreloaded != null)
                    OnQuestPreloaded();
            }

            Interface.Instance.ServerLoading(false);
        }

    }

    public void OpenAsset(string bundle_name, string resource_name)
    {
        Debug.Log("Loaded from cache v" + version);
        // Opening needs a finished island download. The bundle_name argument is not used; only
        // IslandBundle is read.
        if (IslandBundle == null)
        {
            Debug.Log("Bundle destroyed");
            return;
        }
        var example = IslandBundle.LoadAsset<TextAsset>(resource_name);
        LogController.Log(example, LogController.LogType.Info);
        if (OnBundleLoaded != null)
            OnBundleLoaded(example.text);
    }

    string LastQuestName = string.Empty;
    string LastGroupName = string.Empty;

    public void OpenLastQuest()
    {
        if (QuestBundleList.ContainsKey(LastGroupName))
        {
            AssetBundle bundle = QuestBundleList[LastGroupName];
            TextAsset example = bundle.LoadAsset<TextAsset>(LastQuestName);
            Debug.Log("Asset loaded: " + LastQuestName + " from bundle: " + LastGroupName);
            if (OnBundleLoaded != null)
                OnBundleLoaded(example.text);
        }
        else
            Debug.LogWarning("Bundle " + LastGroupName + " is not is bundle list");
    }
    public void OpenQuestAsset(string bundle_name, string resource_name)
    {
        // Proceeds when this version is cached or the bundle hasn't been loaded yet. A loaded
        // bundle that fails the cache check does nothing here.
        if (CheckBundle(bundle_name) || !QuestBundleList.ContainsKey(bundle_name))
        {
            Debug.Log("Loaded from cache");

            if (QuestBundleList.ContainsKey(bundle_name))
            {
                AssetBundle bundle = QuestBundleList[bundle_name];
                TextAsset example = bundle.LoadAsset<TextAsset>(resource_name);

                if (OnBundleLoaded != null)
                    OnBundleLoaded(example.text);
            }
            else
            {
                LastGroupName = bundle_name;
                LastQuestName = resource_name;
                // Removing the handler before adding it keeps OpenLastQuest subscribed exactly
                // once, however many times this runs.
                OnQuestPreloaded -= OpenLastQuest;
                OnQuestPreloaded += OpenLastQuest;
                PreLoadBundle(bundle_name, BundleType.Quests, true);
            }
        }
    }
}
