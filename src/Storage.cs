/*
 * Keeps a scene-wide registry of sprites, language and country tables and loaded map data, and
 * turns JSON or asset map descriptions into in-memory map objects. Storage publishes itself
 * through the static Instance in Awake and builds sprite dictionaries keyed by sprite name from
 * its inspector arrays, so lookups by ID depend on Awake having run. Map data goes through
 * MapInfo: LoadMap reads an island's hex and city JSON files, while LoadBattleMap and
 * ParseBattleMapFile read the hex, environment, area, army, player zone and setting sections of a
 * battle map. Battle map settings are written into the static Storage.BattleMapSetting, and the
 * player zone is pushed into PlayerZone.Instance as a side effect of parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Storage : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Assigned in Awake; the last Storage to wake replaces any earlier one.
    /// </summary>
    public static Storage Instance;


    #endregion

    public Sprite[] UnitIconsSmall;
    public Sprite[] UnitIconsBig;
    public Sprite[] PremiumIconsSmall;

    public Sprite[] LeaguePlaceIcons;
    public Sprite UpLeague;
    public Sprite DownLeague;

    public Material grayMaterial;

    /// <summary>
    /// Defaults of 1 and 100 stay in effect until ParseSettings reads a battle map whose Setting
    /// section has at least one entry.
    /// </summary>
    public class MapSetting
    {
        public int MapType = 1;
        public int CommandPoints = 100;
    }

    /// <summary>
    /// Static, so one instance is shared by all Storage objects and overwritten by each battle map
    /// parse.
    /// </summary>
    public static MapSetting BattleMapSetting = new MapSetting();

    public Sprite[] QuestSpriteList;
    public Sprite[] AlchemistIcons;
    public Sprite[] ClanMemberIcons;
    public Sprite[] LeagueIcons;
    public Sprite[] LeagueMiniIcons;
    public Sprite[] LanguageIcons;
    public Sprite[] DivisionIcons;
    public GameObject[] GlobalBuildingIcons;
    public GameObject[] GlobalBuildingIconsBig;

    public Dictionary<int, Island> IslandList = new Dictionary<int, Island>();
    public Dictionary<int, City> AllCitiesDictionary = new Dictionary<int, City>();

    public List<GameObject> BuildingObject = new List<GameObject>();
    IndexedDictionary BuildingDictionary = new IndexedDictionary();
    public Dictionary<int, CityInfo> CityDictionary = new Dictionary<int, CityInfo>();

    /// <summary>
    /// Holds only the current island after LoadCurrentMap, because that method replaces the
    /// dictionary instead of adding to it.
    /// </summary>
    private Dictionary<int, MapInfo> MapList = new Dictionary<int, MapInfo>();

    public Dictionary<int, string> CountryDictionary = new Dictionary<int, string>();
    public Dictionary<int, Language> LanguageDictionary = new Dictionary<int, Language>();

    public Sprite[] greenBorder;
    public Sprite[] greyBorder;
    public Sprite[] iconBG;

    public Dictionary<string, Sprite> UnitDictionaryIconsSmall = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> QuestSpriteDictionary = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> AlchemistIconsDictionary = new Dictionary<string, Sprite>();
    [SerializeField]
    IconDictionary[] capitalBuildMiniIcons;
    [SerializeField]
    Sprite[] ResourcesIco;

    /// <summary>
    /// Languages are registered first, then the three sprite name dictionaries are built;
    /// GetLanguage, GetUnitIconByID, getQuestIcon and GetAlchemistIcon read these tables.
    /// </summary>
    void Awake()
    {
        Instance = this;
        LoadLanguageNames();
        LoadIcons();
        LoadQuestIcons();
        LoadAlchemistIcons();
    }

    /// <summary>
    /// building_id is 1-based: id 1 returns GlobalBuildingIcons[0].
    /// </summary>
    public GameObject GetCityBuildingIcon(int building_id)
    {
        return GlobalBuildingIcons[building_id - 1];
    }

    public GameObject GetCityBuildingIconBig(int building_id)
    {
        return GlobalBuildingIconsBig[building_id - 1];
    }

    /// <summary>
    /// Linear search by ID through the inspector pairs; the first match wins and null is returned
    /// when no pair has that ID.
    /// </summary>
    public Sprite GetCapBuildIco(int buildID)
    {
        for(int i = 0; i < capitalBuildMiniIcons.Length; i++)
        {
            if(capitalBuildMiniIcons[i].ID == buildID)
            {
                return capitalBuildMiniIcons[i].sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Language codes are 1-based. A code outside the array falls back to index 1, e.g. id 0 gives
    /// index -1, which is out of range, so LanguageIcons[1] is returned.
    /// </summary>
    public Sprite GetLanguageIcon(int id)
    {
        int index = id - 1;
        return LanguageIcons[index >= 0 && index < LanguageIcons.Length ? index : 1];
    }

    /// <summary>
    /// The key is matched against the Language.Key values; an unknown key gives code 1 from
    /// GetLangCodeByKey, so LanguageIcons[0] is used.
    /// </summary>
    public Sprite GetCountryIcon(string key)
    {
        int id = GetLangCodeByKey(key);
        return LanguageIcons[id - 1];
    }

    public Sprite GetLeagueIcon(int league_id)
    {
        // The league is first reduced by LeagueController.GetBasicLeague, and that result minus
        // one is the array index.
        int id = LeagueController.GetBasicLeague(league_id) - 1;
        return LeagueIcons[id];
    }

    public Sprite GetLeagueIconMini(int league_id)
    {
        int id = LeagueController.GetBasicLeague(league_id) - 1;
        return LeagueMiniIcons[id];
    }

    /// <summary>
    /// Divisions 1 to 3 map to DivisionIcons[0..2]; any other value gives null.
    /// </summary>
    public Sprite GetDivisionIcon(int division_id)
    {
        if (division_id >= 1 && division_id <= 3)
        {
            return DivisionIcons[division_id - 1];
        }
        return null;
    }

    /// <summary>
    /// Reads each entry's "id" and "name"; when an id repeats, the first name is kept and later
    /// ones are ignored.
    /// </summary>
    public void ParseCountries(SimpleJSON.JSONNode CountryList)
    {
        for (int i = 0; i < CountryList.Count; ++i)
        {
            SimpleJSON.JSONNode node = CountryList[i];
            int code = node["id"].AsInt;
            string name = (string)node["name"];
            if (!CountryDictionary.ContainsKey(code))
            {
                CountryDictionary.Add(code, name);
            }
        }
    }

    public int GetCountryCount()
    {
        return CountryDictionary.Count;
    }

    /// <summary>
    /// Unknown codes give "-" instead of throwing.
    /// </summary>
    public string GetCountry(int code)
    {
        if (CountryDictionary.ContainsKey(code))
        {
            return CountryDictionary[code];
        }
        else
        {
            return "-";
        }
    }

    /// <summary>
    /// The stored name, or "-" for an unknown code, is passed through
    /// TextController.Instance.getText before it is returned.
    /// </summary>
    public string GetCountryName(int code)
    {
        string tmp_str = string.Empty;
        tmp_str = GetCountry(code);
        tmp_str = TextController.Instance.getText(tmp_str, false);
        return tmp_str;
    }

    /// <summary>
    /// The first country whose name matches exactly supplies its code as a language icon id. With
    /// no match, GetLanguageIcon(0) falls back to LanguageIcons[1].
    /// </summary>
    public Sprite GetCountryIconByName(string name)
    {
        foreach (var x in CountryDictionary)
            if (name == x.Value)
            {
                return GetLanguageIcon(x.Key);
            }
        return GetLanguageIcon(0);
    }

    /// <summary>
    /// Sprites are keyed by their asset name; null entries are skipped and for a repeated name the
    /// first sprite is kept.
    /// </summary>
    public void LoadIcons()
    {
        foreach (Sprite icon in UnitIconsSmall)
        {
            if (icon != null && !UnitDictionaryIconsSmall.ContainsKey(icon.name))
                UnitDictionaryIconsSmall.Add(icon.name, icon);
        }
    }

    /// <summary>
    /// IDs become names such as "unit7". An ID with no matching sprite returns the "unit1" sprite,
    /// so a sprite named "unit1" must be in UnitIconsSmall.
    /// </summary>
    public Sprite GetUnitIconByID(int ID)
    {
        string sprite_str = "unit" + ID;
        if (UnitDictionaryIconsSmall.ContainsKey(sprite_str))
            return UnitDictionaryIconsSmall[sprite_str];
        return UnitDictionaryIconsSmall["unit1"];
    }

    /// <summary>
    /// Unknown codes return entry 2, the language registered with Key "EN".
    /// </summary>
    public Language GetLanguage(int code)
    {
        if (LanguageDictionary.ContainsKey(code))
            return LanguageDictionary[code];
        return this.LanguageDictionary[2];
    }

    /// <summary>
    /// Registers 14 languages under codes 1 to 14; these codes are the same 1-based indexes that
    /// GetLanguageIcon and GetCountryIcon use for LanguageIcons. Dictionary.Add throws on a
    /// repeated code, so this must run only once per Storage.
    /// </summary>
    void LoadLanguageNames()
    {
        Language language;
        language = new Language();
        language.SystemKey = "Russian";
        language.Name = "Русский";
        language.Key = "RU";
        LanguageDictionary.Add(1, language);
        language = new Language();
        language.SystemKey = "English";
        language.Name = "English";
        language.Key = "EN";
        LanguageDictionary.Add(2, language);
        language = new Language();
        language.SystemKey = "German";
        language.Name = "Deutsch";
        language.Key = "DE";
        LanguageDictionary.Add(3, language);
        language = new Language();
        language.SystemKey = "French";
        language.Name = "Français";
        language.Key = "FR";
        LanguageDictionary.Add(4, language);
        language = new Language();
        language.SystemKey = "Spanish";
        language.Name = "Español";
        language.Key = "ES";
        LanguageDictionary.Add(5, language);
        language = new Language();
        language.SystemKey = "Korean";
        language.Name = "한국의";
        language.Key = "KR";
        LanguageDictionary.Add(6, language);
        language = new Language();
        language.SystemKey = "Chinese";
        language.Name = "中國";
        language.Key = "CN";
        LanguageDictionary.Add(7, language);
        language = new Language();
        language.SystemKey = "Japanese";
        language.Name = "日本の";
        language.Key = "JP";
        LanguageDictionary.Add(8, language);
        language = new Language();
        language.SystemKey = "Italian";
        language.Name = "Italiano";
        language.Key = "IT";
        LanguageDictionary.Add(9, language);
        language = new Language();
        language.SystemKey = "Ukrainian";
        language.Name = "Українська";
        language.Key = "UA";
        LanguageDictionary.Add(10, language);
        language = new Language();
        language.SystemKey = "Portuguese";
        language.Name = "Português";
        language.Key = "PT";
        LanguageDictionary.Add(11, language);
        language = new Language();
        language.SystemKey = "Polish";
        language.Name = "Polski";
        language.Key = "PL";
        LanguageDictionary.Add(12, language);
        language = new Language();
        language.SystemKey = "Nederlands";
        language.Name = "Nederlands";
        language.Key = "NL";
        LanguageDictionary.Add(13, language);
        language = new Language();
        language.SystemKey = "یسراف";
        language.Name = "یسراف";
        language.Key = "IR";
        LanguageDictionary.Add(14, language);
    }

    /// <summary>
    /// Unknown codes give "EN", matching the default entry that GetLanguage returns.
    /// </summary>
    public string GetLanguageKey(int code)
    {
        if (LanguageDictionary.ContainsKey(code))
            return LanguageDictionary[code].Key;
        else
            return "EN";
    }

    /// <summary>
    /// Linear search over the registered languages; the first entry whose Key matches wins, and an
    /// unmatched key gives code 1.
    /// </summary>
    int GetLangCodeByKey(string key)
    {
        foreach (var x in LanguageDictionary)
            if (x.Value.Key == key)
            {
                return x.Key;
            }

        return 1;
    }

    /// <summary>
    /// Loads the hex and city files for Player.IslandID, then replaces MapList with a dictionary
    /// holding only that island, so earlier islands can no longer be found by GetMapInfo, GetMapHex
    /// or GetCityInfo.
    /// </summary>
    public void LoadCurrentMap()
    {
        MapInfo tmpInfo = new MapInfo();
        tmpInfo.LoadMap(Player.IslandID);
        MapList = new Dictionary<int, MapInfo>();
        MapList.Add(Player.IslandID, tmpInfo);
    }

    public MapInfo GetMapInfo(int IslandID)
    {
        if (MapList.ContainsKey(IslandID))
            return MapList[IslandID];
        else
            return null;
    }

    /// <summary>
    /// The returned map is not added to MapList, so it is reachable only through the caller's
    /// reference.
    /// </summary>
    public static MapInfo LoadBattleMap(string id)
    {
        MapInfo tmpInfo = new MapInfo();
        tmpInfo.LoadBattleMap(id);
        return tmpInfo;
    }

    void Update()
    {
    }

    /// <summary>
    /// Returns null for an unknown map; for a known map, x and y must lie inside its Width and
    /// Height, because GetHexInfo indexes the array directly.
    /// </summary>
    public HexInfo GetMapHex(int mapID, int x, int y)
    {
        if (MapList.ContainsKey(mapID))
        {
            MapInfo tmpMap = MapList[mapID];
            return tmpMap.GetHexInfo(x, y);
        }

        return null;
    }

    /// <summary>
    /// Every object in BuildingObject must carry a Building component; its BuildingType becomes the
    /// key in BuildingDictionary.
    /// </summary>
    public void LoadCityObjects()
    {
        foreach (GameObject building in BuildingObject)
        {
            int BuildingType = building.GetComponent<Building>().BuildingType;
            BuildingDictionary.Add(BuildingType, building);
        }
    }

    /// <summary>
    /// Delegates to the island's own lookup and returns null when the island is not in IslandList.
    /// </summary>
    public City GetCity(int IslandID, int ID)
    {
        if (IslandList.ContainsKey(IslandID))
        {
            return IslandList[IslandID].GetCity(ID);
        }

        return null;
    }

    public void LoadIslands(SimpleJSON.JSONNode IslandArray)
    {

    }

    public int GetCityCountOnMap()
    {
        return CityDictionary.Count;
    }

    public CityInfo GetCityInfo(int mapID, int ID)
    {
        if (MapList.ContainsKey(mapID))
        {
            MapInfo tmpMap = MapList[mapID];
            return tmpMap.GetCityInfo(ID);
        }

        return null;
    }

    /// <summary>
    /// Adds one CityInfo per entry of node["cities"] to the given map and returns that same map
    /// instance.
    /// </summary>
    public MapStructure ParseCityList(MapStructure map, SimpleJSON.JSONNode node)
    {
        var citys_node = node["cities"];
        for (int i = 0; i < citys_node.Count; ++i)
        {
            SimpleJSON.JSONNode childNode = citys_node[i];

            int x = childNode["x"].AsInt;
            int y = childNode["y"].AsInt;
            int CityType = childNode["cityType"].AsInt;
            int CityID = childNode["id"].AsInt;
            CityInfo city = new CityInfo();
            city.X = x;
            city.Y = y;
            city.CityID = CityID;
            city.CityType = CityType;
            map.AddCity(city.CityID, city);
        }
        return map;
    }

    /// <summary>
    /// Places 1 to 3 map to LeaguePlaceIcons[0..2]; larger places give null.
    /// </summary>
    public Sprite GetLeaguePlaceIcon(int place)
    {
        if (place <= 3)
        {
            return LeaguePlaceIcons[place - 1];
        }
        return null;
    }

    public Sprite GetLeagueUp(bool is_up)
    {
        if (is_up)
        {
            return UpLeague;
        }
        return DownLeague;
    }

    /// <summary>
    /// Keys quest sprites by asset name for getQuestIcon, keeping the first sprite for a repeated
    /// name.
    /// </summary>
    public void LoadQuestIcons()
    {
        foreach (var item in QuestSpriteList)
        {
            if (!QuestSpriteDictionary.ContainsKey(item.name))
                QuestSpriteDictionary.Add(item.name, item);
        }
    }

    public void LoadAlchemistIcons()
    {
        foreach (var item in AlchemistIcons)
        {
            if (!AlchemistIconsDictionary.ContainsKey(item.name))
                AlchemistIconsDictionary.Add(item.name, item);
        }
    }

    /// <summary>
    /// Looks up a sprite named "id_" followed by the ID, e.g. ID 12 gives "id_12"; null when
    /// absent.
    /// </summary>
    public Sprite getQuestIcon(int ID)
    {
        string sprite_name = "id_" + ID;
        if (QuestSpriteDictionary.ContainsKey(sprite_name))
            return QuestSpriteDictionary[sprite_name];
        return null;
    }

    /// <summary>
    /// The ID alone is the sprite name, e.g. 5 gives "5"; null when absent.
    /// </summary>
    public Sprite GetAlchemistIcon(int ID)
    {
        string sprite_name = "" + ID;
        if (AlchemistIconsDictionary.ContainsKey(sprite_name))
            return AlchemistIconsDictionary[sprite_name];
        return null;
    }

    public int GetIslandCount()
    {
        return IslandList.Count;
    }

    /// <summary>
    /// Unity's Destroy takes effect later in the frame, so the object is deactivated first to hide
    /// it and stop its behaviours at once.
    /// </summary>
    public static void DestroyThis(GameObject obj)
    {
        obj.SetActive(false);
        Destroy(obj);
    }

    /// <summary>
    /// UnitID is 1-based; isSmall chooses between the small and big icon arrays.
    /// </summary>
    public Sprite getUnitIco(int UnitID, bool isSmall = false)
    {
        if (isSmall == true)
            return UnitIconsSmall[UnitID - 1];
        else
            return UnitIconsBig[UnitID - 1];
    }

    /// <summary>
    /// Types below 1 or not less than the array length fall back to the first sprite; otherwise the
    /// index is type - 1, e.g. type 2 uses index 1.
    /// </summary>
    public Sprite getPremiumIcon(int type)
    {
        if (type < 1 || type >= PremiumIconsSmall.Length)
            return PremiumIconsSmall[0];
        return PremiumIconsSmall[type - 1];
    }

    /// <summary>
    /// The callback is subscribed to the static BundleController.OnBundleLoaded before OpenResource
    /// is called, so a load event raised during or after that call reaches it.
    /// </summary>
    public void LoadBattleMapFromBundle(string MapID, string bundle_name, BundleType Type, Action<string> callback)
    {
        BundleController.OnBundleLoaded += callback;
        BundleController.Instance.OpenResource(bundle_name, MapID, Type);
        
    }

    /// <summary>
    /// The enum's integer value is treated as 1-based, so a value of 1 uses ResourcesIco[0].
    /// </summary>
    public Sprite GetResIcoByType(ResourceType type)
    {
        return ResourcesIco[(int)type - 1];
    }
}


/// <summary>
/// Used for both environment objects and area markers; UniqueID is a 1-based position in the list
/// it was parsed into.
/// </summary>
public class EnviromentInfo
{
    public int TypeID;
    public int UniqueID;
    public Vector3 pos;
}

/// <summary>
/// Filled by ParseArmy from a battle map's Army section; UniqueID and PrevID come from the file
/// rather than from list position.
/// </summary>
public class ArmyInfo
{
    public int TypeID;
    public int UniqueID;
    public Vector3 pos;
    public int PrevID;
    public int Delay;
    public int TriggerPercent; // проценты для триггеров новых юнитов
    public float Rotation;
    public int Reward;
    public int Level = 1;
    public int SpawnOrder;
    public bool isInitialized = false;
}

/// <summary>
/// Holds one map's hex grid, cities and battle objects. LoadMap, LoadBattleMap and
/// ParseBattleMapFile fill an instance from their sources, and the lookups read those fields
/// afterwards.
/// </summary>
public class MapInfo
{
    public static Action OnMapLoaded;

    public HexInfo[,] MapMatrix;
    public int Width;
    public int Height;

    public Dictionary<int, CityInfo> CityDictionary = new Dictionary<int, CityInfo>();
    public List<int> CityIDs = new List<int>();
    public List<EnviromentInfo> EnviromentList = new List<EnviromentInfo>();
    public List<EnviromentInfo> AreaList = new List<EnviromentInfo>();
    public List<ArmyInfo> ArmyList = new List<ArmyInfo>();

    public int IslandID = 1;

    /// <summary>
    /// The hex file must be parsed before the city file, because ParseCityMap in mode 1 writes into
    /// MapMatrix. For island 3 the paths are "Island3/Hex_3" and "Island3/Citys_3".
    /// </summary>
    public void LoadMap(int islandID)
    {
        IslandID = islandID;
        SimpleJSON.JSONNode MapData = TextController.LoadJsonFile("Island" + IslandID + "/Hex_" + IslandID);
        ParseMap(MapData);
        SimpleJSON.JSONNode CityData = TextController.LoadJsonFile("Island" + IslandID + "/Citys_" + IslandID);
        ParseCityMap(CityData);
    }

    /// <summary>
    /// Same section order as the live branch of LoadBattleMap, but the JSON text is supplied by the
    /// caller. Areas is optional; the other sections are read without a null check.
    /// </summary>
    public void ParseBattleMapFile(string map)
    {
        SimpleJSON.JSONNode MapData = SimpleJSON.JSONNode.Parse(map);
        SimpleJSON.JSONNode hex = MapData["Hex"];
        ParseMap(hex);

        SimpleJSON.JSONNode env = MapData["Enviroment"];
        ParseEnviroment(env);

        SimpleJSON.JSONNode areas = MapData["Areas"];
        if (areas != null)
        {
            ParseAreas(areas);
        }

        SimpleJSON.JSONNode armies = MapData["Army"];
        ParseArmy(armies);

        SimpleJSON.JSONNode player = MapData["Player"];
        ParseZones(player);

        SimpleJSON.JSONNode setting = MapData["Setting"];
        ParseSettings(setting);
    }

    public void LoadBattleMap(string MapID)
    {
        // Live and Test modes read "Battle/" plus MapID through TextController. Any other mode
        // ignores MapID and builds only the grid and player zone from the DefMap resource.
        if (MainController.Instance.MapMode == MainController.MapModes.Live || MainController.Instance.MapMode == MainController.MapModes.Test)
        {
            SimpleJSON.JSONNode MapData = TextController.LoadJsonFile("Battle/" + MapID);
            SimpleJSON.JSONNode hex = MapData["Hex"];
            ParseMap(hex);

            SimpleJSON.JSONNode env = MapData["Enviroment"];
            ParseEnviroment(env);

            SimpleJSON.JSONNode areas = MapData["Areas"];
            if (areas != null)
            {
                ParseAreas(areas);
            }

            SimpleJSON.JSONNode armies = MapData["Army"];
            ParseArmy(armies);

            SimpleJSON.JSONNode player = MapData["Player"];
            ParseZones(player);

            SimpleJSON.JSONNode setting = MapData["Setting"];
            ParseSettings(setting);
        }
        else
        {
            DefMapObject tmp_obj = (DefMapObject)Resources.Load("DefMap");
            ParseMap(tmp_obj);
            ParseZones(tmp_obj);
        }
    }

    /// <summary>
    /// Fills only the hex grid from the DefMap resource; no zone, army or settings are read.
    /// </summary>
    public void LoadDefMap()
    {
        DefMapObject tmp_obj = (DefMapObject)Resources.Load("DefMap");
        ParseMap(tmp_obj);
    }

    /// <summary>
    /// Raw coordinates are scaled by 0.0145, e.g. X = 200 becomes 2.9. UniqueID counts up from 1 in
    /// parse order.
    /// </summary>
    public void ParseEnviroment(SimpleJSON.JSONNode node)
    {
        for (int i = 0; i < node.Count; ++i)
        {
            SimpleJSON.JSONNode childNode = node[i];

            float x = childNode["X"].AsFloat;
            float y = childNode["Y"].AsFloat;
            float z = childNode["Z"].AsFloat;
            int ID = childNode["ID"].AsInt;
            EnviromentInfo info = new EnviromentInfo();
            info.TypeID = ID;
            info.UniqueID = EnviromentList.Count + 1;
            info.pos = new Vector3(x * 0.0145f, y * 0.0145f, z * 0.0145f);
            EnviromentList.Add(info);
        }
    }

    /// <summary>
    /// Same parsing and 0.0145 scaling as ParseEnviroment, but entries go into AreaList, which has
    /// its own 1-based numbering.
    /// </summary>
    public void ParseAreas(SimpleJSON.JSONNode node)
    {
        for (int i = 0; i < node.Count; ++i)
        {
            SimpleJSON.JSONNode childNode = node[i];

            float x = childNode["X"].AsFloat;
            float y = childNode["Y"].AsFloat;
            float z = childNode["Z"].AsFloat;
            int ID = childNode["ID"].AsInt;
            EnviromentInfo info = new EnviromentInfo();
            info.TypeID = ID;
            info.UniqueID = AreaList.Count + 1;
            info.pos = new Vector3(x * 0.0145f, y * 0.0145f, z * 0.0145f);
            AreaList.Add(info);
        }
    }

    /// <summary>
    /// Positions are scaled by 0.015, e.g. X = 100 becomes 1.5. Level defaults to 1 when the entry
    /// has no "Level" key.
    /// </summary>
    public void ParseArmy(SimpleJSON.JSONNode node)
    {
        for (int i = 0; i < node.Count; ++i)
        {
            SimpleJSON.JSONNode childNode = node[i];
            float x = childNode["X"].AsFloat;
            float y = childNode["Y"].AsFloat;
            float z = childNode["Z"].AsFloat;
            int TypeID = childNode["T"].AsInt;
            int ID = childNode["ID"].AsInt;
            int Level = 1;
            if (childNode["Level"] != null)
                Level = childNode["Level"].AsInt;
            int PrevID = childNode["PrevID"].AsInt;
            int Percent = childNode["PercentTrigger"].AsInt;
            int Delay = childNode["Delay"].AsInt;
            float Rot = childNode["RotationValue"].AsFloat;
            int Reward = childNode["Reward"].AsInt;
            ArmyInfo info = new ArmyInfo();
            info.TypeID = TypeID;
            info.UniqueID = ID;
            info.pos = new Vector3(x * 0.015f, y * 0.015f, z * 0.015f);
            info.PrevID = PrevID;
            info.Rotation = Rot;
            info.TriggerPercent = Percent;
            info.Delay = Delay;
            info.Level = Level;
            info.Reward = Reward;
            ArmyList.Add(info);
        }
        LogController.Log("ArmyList:" + ArmyList.Count, LogController.LogType.Info);
    }

    /// <summary>
    /// Only the first entry is used. Scale is multiplied by 1.5, e.g. ScaleX 2 gives 3, before
    /// position, scale and rotation are passed to PlayerZone.Instance.
    /// </summary>
    public void ParseZones(SimpleJSON.JSONNode node)
    {
        if (node.Count > 0)
        {
            SimpleJSON.JSONNode childNode = node[0];

            Vector3 pos = Vector3.zero;
            pos.x = childNode["X"].AsFloat;
            pos.y = childNode["Y"].AsFloat;
            pos.z = childNode["Z"].AsFloat;

            Vector2 scale = Vector2.one;
            scale.x = childNode["ScaleX"].AsFloat;
            scale.y = childNode["ScaleY"].AsFloat;
            scale.x *= 1.5f;
            scale.y *= 1.5f;

            float rot = childNode["RotationValue"].AsFloat;

            PlayerZone.Instance.SetParameters(scale, pos, rot);
        }
    }

    /// <summary>
    /// Applies the same 1.5 scale factor as the JSON overload, using the position, scale and
    /// rotation stored in the DefMap asset.
    /// </summary>
    public void ParseZones(DefMapObject mapObject)
    {
        Vector3 pos = Vector3.zero;
        pos = mapObject.NewPos;

        Vector2 scale = Vector2.one;
        scale = mapObject.Scale;
        scale.x *= 1.5f;
        scale.y *= 1.5f;

        float rot = mapObject.Rotation;

        PlayerZone.Instance.SetParameters(scale, pos, rot);
    }

    /// <summary>
    /// Only the first entry is read; its values overwrite the shared Storage.BattleMapSetting, so
    /// they apply to later readers of that static setting.
    /// </summary>
    public void ParseSettings(SimpleJSON.JSONNode node)
    {
        if (node.Count > 0)
        {
            SimpleJSON.JSONNode childNode = node[0];

            int CommandPoints = childNode["CommandPoints"].AsInt;
            int MapType = childNode["MapType"].AsInt;

            Storage.BattleMapSetting.CommandPoints = CommandPoints;
            Storage.BattleMapSetting.MapType = MapType;
        }
    }

    /// <summary>
    /// Fills every cell with a random HexType; the int overload of Random.Range excludes its upper
    /// bound, so types fall in 0 to 4.
    /// </summary>
    public void GenerateMap(int width, int height)
    {
        Width = width;
        Height = height;
        this.MapMatrix = new HexInfo[width, height];
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < this.Height; ++y)
            {
                HexInfo info = new HexInfo();
                info.X = x;
                info.Y = y;
                info.HexType = UnityEngine.Random.Range(0, 5);
                MapMatrix[info.X, info.Y] = info;
            }
        }
    }

    public int GetCityCount()
    {
        return CityDictionary.Count;
    }

    /// <summary>
    /// The grid is sized from "width" and "height", and each listed hex is stored at its own x and
    /// y; cells that are not listed stay null.
    /// </summary>
    public void ParseMap(SimpleJSON.JSONNode Node)
    {
        int Version = Node["version"].AsInt;
        int IslandID = Node["islandID"].AsInt;
        int Height = Node["height"].AsInt;
        int Width = Node["width"].AsInt;
        this.Width = Width;
        this.Height = Height;
        SimpleJSON.JSONNode HexesArray = Node["hexes"];
        this.MapMatrix = new HexInfo[Width, Height];
        for (int i = 0; i < HexesArray.Count; i++)
        {
            SimpleJSON.JSONNode hexNode = HexesArray[i];
            HexInfo tmpInfo = new HexInfo();
            tmpInfo.X = hexNode["x"].AsInt;
            tmpInfo.Y = hexNode["y"].AsInt;
            tmpInfo.HexType = hexNode["cellType"].AsInt;
            MapMatrix[tmpInfo.X, tmpInfo.Y] = tmpInfo;
        }
    }

    /// <summary>
    /// Copies each entry of the asset's MapMatrix into a fresh grid sized from the asset's Width
    /// and Height, placing it at its own X and Y.
    /// </summary>
    public void ParseMap(DefMapObject map)
    {
        Debug.Log(map);
        int Height = map.Height;
        int Width = map.Width;
        this.Width = Width;
        this.Height = Height;
        Debug.Log(this.Width);
        Debug.Log(this.Height);
        this.MapMatrix = new HexInfo[Width, Height];

        foreach(HexInfos iterInfo in map.MapMatrix)
        {
            var _Info = iterInfo;
            HexInfo tmpInfo = new HexInfo();
            tmpInfo.X = _Info.X;
            tmpInfo.Y = _Info.Y;
            tmpInfo.HexType = _Info.HexType;
            MapMatrix[tmpInfo.X, tmpInfo.Y] = tmpInfo;
        }

    }

    /// <summary>
    /// Builds a separate MapStructure from the same JSON layout as ParseMap and leaves this
    /// MapInfo's own fields untouched.
    /// </summary>
    public MapStructure ParseMapStructure(SimpleJSON.JSONNode map_node)
    {
        int Version = map_node["version"].AsInt;
        int IslandID = map_node["islandID"].AsInt;
        int Height = map_node["height"].AsInt;
        int Width = map_node["width"].AsInt;
        MapStructure map = new MapStructure(Width, Height);
        map.IslandID = IslandID;
        SimpleJSON.JSONNode HexesArray = map_node["hexes"];
        for (int i = 0; i < HexesArray.Count; i++)
        {
            SimpleJSON.JSONNode hexNode = HexesArray[i];
            HexInfo tmpInfo = new HexInfo();
            tmpInfo.X = hexNode["x"].AsInt;
            tmpInfo.Y = hexNode["y"].AsInt;
            tmpInfo.HexType = hexNode["cellType"].AsInt;
            map.AddHex(tmpInfo.X, tmpInfo.Y, tmpInfo);
        }
        return map;
    }

    /// <summary>
    /// Indexes the grid directly: x must be below Width and y below Height, and a hex missing from
    /// the source file returns null.
    /// </summary>
    public HexInfo GetHexInfo(int x, int y)
    {
        return MapMatrix[x, y];
    }

    public CityInfo GetCityInfo(int id)
    {
        if (CityDictionary.ContainsKey(id))
        {
            return CityDictionary[id];
        }

        return null;
    }

    /// <summary>
    /// Replaces CityDictionary with a new one; a repeated city id keeps its first entry and is
    /// added to CityIDs only once. The optional "mode" defaults to 0.
    /// </summary>
    public void ParseCityMap(SimpleJSON.JSONNode node)
    {
        CityDictionary = new Dictionary<int, CityInfo>();
        var citys_node = node["cities"];
        int Mode = 0;
        if (node["mode"] != null)
        {
            Mode = node["mode"].AsInt;
        }
        for (int i = 0; i < citys_node.Count; ++i)
        {
            SimpleJSON.JSONNode childNode = citys_node[i];

            int x = childNode["x"].AsInt;
            int y = childNode["y"].AsInt;
            int CityType = childNode["cityType"].AsInt;
            int CityID = childNode["id"].AsInt;
            CityInfo info = new CityInfo();
            info.X = x;
            info.Y = y;
            info.CityID = CityID;
            info.CityType = CityType;

            if (!CityDictionary.ContainsKey(info.CityID))
            {
                CityDictionary.Add(info.CityID, info);
                CityIDs.Add(info.CityID);
            }

            // In mode 1 the hex under every city, including repeated ids, gets HexType 13, so
            // MapMatrix must already hold a hex at that x and y.
            if (Mode == 1)
            {
                HexInfo tmpInfo = MapMatrix[x, y];
                tmpInfo.HexType = 13;
            }
        }
    }


}

/// <summary>
/// Serializable so Unity can edit an array of these ID and sprite pairs in the inspector;
/// GetCapBuildIco searches them by ID.
/// </summary>
[Serializable]
public class IconDictionary
{
    public int ID;
    public Sprite sprite;
}
