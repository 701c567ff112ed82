/*
 * Builds a hex-grid battle field from loaded map data and keeps the scrolled view inside it. Start
 * picks the map source from the static battle type and the map mode. City-capture and quest maps
 * arrive from an asset bundle through the ParseMap callback; PvP, clan-war, raid and test maps
 * load at once from Storage. Either path ends with Loaded set, which IsLoaded reports.
 * InitializeMap must then run after loading because it reads CurrentMap: it builds the hexes,
 * environment, areas and generation points, and it fixes the camera bounds StartPos and EndPos.
 * Once MapLoaded is set, LateUpdate clamps ScrollObject into those bounds every frame, using the
 * BattleZoom that Start caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleMap : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened map.
    /// </summary>
    public static BattleMap Instance;

    /// <summary>
    /// When false, LoadMap only fills HexesDictionary, leaving CurrentMap null and Loaded false.
    /// </summary>
    public static bool LoadFromServer = true;

    public static Action OnMapLoaded;

    public ScrollRect MapScroll;
    public GameObject ScrollObject;
    private Transform ScrollTransform;

    public GameObject EnviromentPrefab;
    public GameObject AreaPrefab;
    public GameObject GenerationPointPrefab;
    public Transform GenerationPointRoot;

    /// <summary>
    /// Pixel size of the screen, captured in InitializeMap or InitializeDefMap and read by
    /// OnScroll.
    /// </summary>
    private float ScreenWidth;
    private float ScreenHeight;
    
    public bool MapLoaded;

    private float LastMove;

    private Rect ScreenRect;

    public List<string> GoodMapList=new List<string>();
    /// <summary>
    /// Map loaded synchronously for PvP, ClanWar and Raid battles.
    /// </summary>
    private string PvPMapName="3_1";
    private string TournamentDefMap="TournamentDef";

    public float BottomOffset=15f;
    /// <summary>
    /// BuildMap replaces this starting value with the grid extent in world units.
    /// </summary>
    private Vector2 MapSize=new Vector2(3994f,2577f);

    //Hexagon
    private const float HexagonR = 1.92f;
    /// <summary>
    /// Hex spacing: columns are Sqrt3*R, about 3.3255, apart in x, and rows are HexagonD, 3.84,
    /// apart in z; a 5-wide grid therefore spans 4*3.3255, about 13.30, units.
    /// </summary>
    private const float HexagonD = 3.84f;
    private const float Sqrt3 = 1.73205080757f;
    private const float HexagonX = Sqrt3*HexagonR;
    private const float HexagonY = HexagonD;

    /// <summary>
    /// Hex prefabs whose names must parse as integers; LoadHexList keys them by that number into
    /// HexesDictionary.
    /// </summary>
    public List<GameObject> HexesList = new List<GameObject>();
    public Dictionary<int, GameObject> HexesDictionary = new Dictionary<int, GameObject>();
    public List<GameObject> EnviromentList = new List<GameObject>();
    public List<GenerationPoint> GenerationPoints=new List<GenerationPoint>();
    /// <summary>
    /// Local scale given to every instantiated hex.
    /// </summary>
    private Vector3 SpriteSize=new Vector3(1.5f, 1.5f, 1.5f);

    /// <summary>
    /// Indexed [x, z] and sized Width by Height by BuildMap; GetHexPos reads it.
    /// </summary>
    private GameObject[,] HexMatrix;
    

    public Transform MapRootObject;
    public Transform EnviromentRoot;

    public int IslandID;
    /// <summary>
    /// Preplaced hexes that bound the camera in defense mode instead of HexMatrix.
    /// </summary>
    public GameObject FirstDefHex;
    public GameObject LastDefHex;

    /// <summary>
    /// Camera clamp corners: StartPos holds the minimum x and maximum z, and EndPos holds the
    /// maximum x and minimum z.
    /// </summary>
    public Vector3 StartPos;
    public Vector3 EndPos;

    public float Scale = 0.7f;
    private bool AllowPress=true;

    /// <summary>
    /// Multiplies ScrollRect velocity in OnScroll.
    /// </summary>
    private float CameraSpeed = 0.02f;
    /// <summary>
    /// Size of ScreenRect, which Awake centers on the origin.
    /// </summary>
    private float width = 15f;
    private float height = 8f;

    private float MoveTimeSpeed = 1f;
    
    private GameObject IslandParent;
    private BattleZoom zoomComponent;
    /// <summary>
    /// World offset of hex (0,0), set by BuildMap; environment, area and army positions are shifted
    /// by its x and z, so it stays zero for anything created before BuildMap.
    /// </summary>
    private Vector3 StartPosition=new Vector3(0f,0f,0f);

    public bool EditMode=false;
    private bool Loaded=false;

    /// <summary>
    /// Null until LoadMap or ParseMap assigns it.
    /// </summary>
    private MapInfo CurrentMap;

    //Map Generation
    public int Width=5;
    /// <summary>
    /// Width and Height are overwritten from CurrentMap in InitializeMap.
    /// </summary>
    public int Height=5;
    private List<GameObject> RowsList = new List<GameObject>();

    private float LeftCamera=-20f;
    private float RightCamera=20f;
    private float UpCamera=10f;
    private float DownCamera=-30f;

    public BuildingTutorial bt;

    /// <summary>
    /// ScreenRect becomes x from -7.5 to 7.5 and y from -4 to 4 with the default 15 by 8.
    /// MainController.Instance must already exist here.
    /// </summary>
    private void Awake()
    {
        Instance=this;
        ScrollTransform = ScrollObject.transform;
        ScreenRect = new Rect(-width * 0.5f, -height * 0.5f, width, height);
        if (MainController.Instance.MapMode!=MainController.MapModes.Editor)
        {

            GoodMapList.Add("2_1");
            GoodMapList.Add("2_2");
            GoodMapList.Add("2_3");
            GoodMapList.Add("2_4");
            GoodMapList.Add("2_5");
            GoodMapList.Add("2_6");
            GoodMapList.Add("2_7");
            GoodMapList.Add("2_8");
            GoodMapList.Add("2_9");
         
        }

    }

    public Vector2 GetMapSize()
    {
        return MapSize;
    }

    /// <summary>
    /// Requires a PinchZoom component on the same GameObject.
    /// </summary>
    private void ResetSize()
    {
        GetComponent<PinchZoom>().SetDefautScale();
    }

    /// <summary>
    /// Clears Loaded on every enable, so IsLoaded waits for a fresh load; the tutorial, if
    /// assigned, starts with 350.
    /// </summary>
    private void OnEnable()
    {
        if(bt!=null){
            bt.StartTutor(350);
        }
        Loaded = false;
    }

    private void Start()
    {
        // Cached before loading because NormalizePosition reads it every LateUpdate.
        zoomComponent = Camera.main.GetComponent<BattleZoom>();
        LoadMap();
    }

    /// <summary>
    /// PvP, ClanWar and Raid use PvPMapName. Otherwise Battle mode loads a bundle only for
    /// CityCapture or Quest, and Loaded stays false until ParseMap runs. Other battle types in
    /// Battle mode set nothing. Test mode loads BattleMapID synchronously. Any other mode sets
    /// Loaded without a map.
    /// </summary>
    private void  LoadMap()
    {
        LoadHexList();
        if (LoadFromServer)
        {
            LogController.Log("Load Map from server",LogController.LogType.Info);
            if ((MainController.CurrentBattleType != BattleType.PVP && MainController.CurrentBattleType != BattleType.ClanWar && MainController.CurrentBattleType!=BattleType.Raid))
            {
                
                if (MainController.Instance.MapMode == MainController.MapModes.Battle)
                {
                    if (MainController.CurrentBattleType == BattleType.CityCapture)
                    {
                        
                        // Example: island 3 and city 7 give bundle "island_3" and file "1_7".
                        string bundle = "island_" + Player.IslandID;
                        
                        string file = "1_" + MainController.Instance.CurrentCity.ID;
                        LogController.Log(bundle+"/"+file,LogController.LogType.Info);
                        Storage.Instance.LoadBattleMapFromBundle(file,bundle,BundleType.Island,ParseMap);
                    }
                    else if (MainController.CurrentBattleType == BattleType.Quest)
                    {
                        // Example: quest 4 in group 2 gives bundle "quest_2" and file "2_4".
                        string bundle = "quest_" + MainController.Instance.CurrentQuest.QuestGroupID;
                        string file = "2_" + MainController.Instance.CurrentQuest.ID;
                        
                        LogController.Log(bundle+"/"+file,LogController.LogType.Info);
                        Storage.Instance.LoadBattleMapFromBundle(file,bundle,BundleType.Quests,ParseMap);
                    }
                }
                else if (MainController.Instance.MapMode == MainController.MapModes.Test)
                {
                    string BattleMapID = MainController.Instance.BattleMapID;
                    CurrentMap = Storage.LoadBattleMap(BattleMapID);
                    // Mode is switched to Battle after a test map loads, so later checks treat it
                    // as a normal battle.
                    MainController.Instance.MapMode = MainController.MapModes.Battle;
                    LogController.Log("Test Battle",LogController.LogType.Info);
                    Loaded = true;
                }
                else
                {
                    Loaded = true;
                    
                }
            }
            else
            {
                CurrentMap= Storage.LoadBattleMap(PvPMapName);
                Loaded=true;
            }
            
        }
    }

    /// <summary>
    /// Bundle callback. Loaded is false while parsing so IsLoaded never reports a half-filled map,
    /// and a new MapInfo replaces any earlier one.
    /// </summary>
    public void ParseMap(string map)
    {
        Loaded = false;
        CurrentMap = new MapInfo();
        CurrentMap.ParseBattleMapFile(map);
        LogController.Log("Map Loaded from bundle!",LogController.LogType.Info);
        Loaded=true;
    }

    public bool IsLoaded()
    {
        return Loaded;
    }

    /// <summary>
    /// BuildMap must come first: GetHexPos reads HexMatrix, and the Build* calls use StartPosition.
    /// The bounds are then inset by 12 in x on both sides and lowered by 15 at the top. MapType 3
    /// takes command points from the current enemy's DefCommandPoints; any other type takes them
    /// from the map settings.
    /// </summary>
    public void InitializeMap()//обычный вид для карт квестов и битв
    {
        LogController.Log("Battle Map Initialize"+Time.time,LogController.LogType.Info);
        //Построение игрового поля
        ScreenWidth = Screen.width;
        ScreenHeight = Screen.height;

        Width=CurrentMap.Width;
        Height=CurrentMap.Height;
        
        BuildMap();

        StartPos = GetHexPos(0, 0);//позиция первого элемента с координатами 0,0
        EndPos = GetHexPos(true, true);//позиция последнего элемента
        
        StartPos.x += 12;
        StartPos.z -= 15;
        
        EndPos.x -= 12;
        EndPos.z -= 0;
        
       BuildEnviroment();
       BuildAreas();
       BuildArmyObjects();
        MapLoaded = true;
        PlayerZone.Instance.SetPosition();
        if (Storage.BattleMapSetting.MapType != 3)
        {
            BattleController.Instance.ApplyCommandPoints(Storage.BattleMapSetting.CommandPoints);
        }
        else
        {
            BattleController.Instance.ApplyCommandPoints(OnlineBuffer.Instance.CurrentEnemy.DefCommandPoints);
        }
    }
    /// <summary>
    /// Builds nothing; it takes bounds from FirstDefHex and LastDefHex with the same insets, and it
    /// takes command points from the player's MaxDefPoints.
    /// </summary>
    public void InitializeDefMap()//инициализация защиты;
    {
        ScreenWidth = Screen.width;
        ScreenHeight = Screen.height;
        StartPos = FirstDefHex.transform.position;
        EndPos = LastDefHex.transform.position;
        StartPos.x += 12;
        StartPos.z -= 15;
        EndPos.x -= 12;
        EndPos.z -= 0;
        MapLoaded = true;

        BattleController.Instance.ApplyCommandPoints(Player.Instance.MaxDefPoints);
    }
    /// <summary>
    /// Mean of all generation point positions; points at (0,0,0) and (4,0,2) give (2,0,1).
    /// </summary>
    public Vector3 GetEnemyBasePosition()//возвращает точку Спавна 
    {
        Vector3 result=Vector3.zero;
        foreach(GenerationPoint gp in GenerationPoints){
            result += gp.transform.position;
        }
        result /= (float)GenerationPoints.Count;
        return result;
    }
    /// <summary>
    /// Position of the first generation point, or the origin when there are none.
    /// </summary>
    public Vector3 GetPvPEnemyBase()
    {
        if (GenerationPoints.Count > 0)
        {
            return GenerationPoints[0].transform.position;
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// One sprite object per map entry; CreateEnviromentObject skips entries whose sprite is
    /// missing.
    /// </summary>
    public void BuildEnviroment()
    {
        List<EnviromentInfo> tmpList = CurrentMap.EnviromentList;
        foreach (EnviromentInfo info in tmpList)
        {
            CreateEnviromentObject(info.pos,info.TypeID,info.UniqueID);
        }
    }

    public void BuildAreas(){
        List<EnviromentInfo> tmpList = CurrentMap.AreaList;
        foreach (EnviromentInfo info in tmpList)
        {
            CreateAreaObject(info.pos,info.TypeID,info.UniqueID);
        }
    }

    public void BuildArmyObjects(){
        List<ArmyInfo> tmpList = CurrentMap.ArmyList;
        foreach (ArmyInfo info in tmpList)
        {
            CreateArmyObject(info.pos,info);
        }
    }

    /// <summary>
    /// Looks up "obj_"+ItemID, shifts x and z by StartPosition and keeps y. SetParent keeps the
    /// world position, then the prefab's local scale is restored.
    /// </summary>
    public void CreateEnviromentObject(Vector3 pos,int ItemID,int UniqueID)
    {
        Sprite sprite = BattleStorage.Instance.GetEnviromentByName("obj_"+ItemID);
        Vector3 position=pos;
        position.x += StartPosition.x;
        position.z += StartPosition.z;
        if(sprite != null){
            GameObject go = Instantiate(EnviromentPrefab, position, EnviromentPrefab.transform.rotation) as GameObject;
            go.GetComponent<SpriteRenderer>().sprite = sprite;
            go.transform.SetParent(EnviromentRoot);
            go.transform.localScale = EnviromentPrefab.transform.localScale;
        }
    }

    /// <summary>
    /// Same as CreateEnviromentObject with the "area_" prefix; both kinds go under EnviromentRoot.
    /// </summary>
    public void CreateAreaObject(Vector3 pos,int ItemID,int UniqueID)
    {
        Sprite sprite = BattleStorage.Instance.GetEnviromentByName("area_"+ItemID);
        Vector3 position=pos;
        position.x += StartPosition.x;
        position.z += StartPosition.z;
        if(sprite != null){
            GameObject go = Instantiate(AreaPrefab, position, AreaPrefab.transform.rotation) as GameObject;
            go.GetComponent<SpriteRenderer>().sprite = sprite;
            go.transform.SetParent(EnviromentRoot);
            go.transform.localScale = AreaPrefab.transform.localScale;
        }
    }

    /// <summary>
    /// Always creates a point, with no sprite check, and registers it in GenerationPoints, which
    /// the enemy-base getters read.
    /// </summary>
    public void CreateArmyObject(Vector3 pos, ArmyInfo info)
    {
        Vector3 position=pos;
        position.x += StartPosition.x;
        position.z += StartPosition.z;
        GameObject gp=Instantiate(GenerationPointPrefab,position,GenerationPointPrefab.transform.localRotation) as GameObject;
        GenerationPoint gPoint=gp.GetComponent<GenerationPoint>();
        gp.transform.SetParent(GenerationPointRoot);
        gPoint.SquadInfo=info;
        GenerationPoints.Add(gPoint);
    }

    /// <summary>
    /// Deactivating first hides the island at once, since Destroy only takes effect at the end of
    /// the frame.
    /// </summary>
    public void CleanHexes()
    {
        if (IslandParent != null)
        {
            IslandParent.SetActive(false);
            Destroy(IslandParent);
        }
    }

    /// <summary>
    /// int.Parse throws on a non-numeric prefab name. The ContainsKey check keeps the first prefab
    /// for a type and lets repeated LoadMap calls pass.
    /// </summary>
    public void LoadHexList()
    {
        foreach (GameObject obj in HexesList)
        {
            string bname=obj.name;
            int typeId=int.Parse(bname);
            if(!HexesDictionary.ContainsKey(typeId)){
                HexesDictionary.Add(typeId,obj);
            }
        }
    }

    /// <summary>
    /// With Width 5 and Height 5, width is 13.30 and height is 15.36, so StartPosition is (-6.65,
    /// 0, 7.68). Each grid row gets two containers: r1 holds even columns raised by r in z, which
    /// staggers them, and r2 holds odd columns. Because row steps by 2, even columns sort at row
    /// and odd columns at row+1, so lower rows draw over upper ones.
    /// </summary>
    public void BuildMap()
    {
        float width=(Width-1)*HexagonX;
        float height=(Height-1)*HexagonD;
        MapSize=new Vector2(width,height);
        StartPosition = new Vector3(-width * 0.5f, 0f, height * 0.5f);
        Vector3 CurrentPos=new Vector3(StartPosition.x, 0, StartPosition.z);
        bool odd=true;
        int even=0;
        HexMatrix = new GameObject[Width, Height+even];
        float r = HexagonR;
        float h=r*2;
        float k = Sqrt3 * r;
        int ID_Counter=0;
        int row=0;
        IslandParent = new GameObject();
        IslandParent.name = "Island" + IslandID;
        IslandParent.transform.SetParent(MapRootObject);
        IslandParent.transform.localScale = Vector3.one;
        IslandParent.transform.localPosition = Vector3.zero;

        for(int z=0;z<Height+even;z++)
        {
            GameObject r1 = new GameObject();
            r1.transform.SetParent(IslandParent.transform);
            r1.transform.localScale = Vector3.one;
            r1.name = "row" + row;
            GameObject r2 = new GameObject();
            r2.transform.SetParent(IslandParent.transform);
            r2.transform.localScale = Vector3.one;
            r2.name = "row" + row;
            for(int x=0;x<Width;x++)
            {
                GameObject HexSource;
                HexInfo info;
                // Rows inside the map come from CurrentMap; otherwise the type is random in 0..2,
                // since Random.Range excludes the integer upper bound.
                if (z < Height)
                {
                    info = CurrentMap.GetHexInfo(x, z);
                }
                else
                {
                    info = new HexInfo();
                    info.HexType=UnityEngine.Random.Range(0,3);
                }
                if (HexesDictionary.ContainsKey(info.HexType))
                {
                    HexSource = HexesDictionary[info.HexType];
                }
                else
                {
                    // Unknown hex types fall back to prefab 1, so type 1 must be in
                    // HexesDictionary or this lookup throws.
                    HexSource = HexesDictionary[1];
                }
                GameObject Instanced = (GameObject)Instantiate(HexSource, CurrentPos, HexSource.transform.rotation);
                Vector3 LocalPos = CurrentPos;
                if (x % 2 == 0)
                {
                    LocalPos.z += r;
                    Instanced.transform.SetParent(r1.transform);
                    Instanced.GetComponent<SpriteRenderer>().sortingOrder=row;
                }
                else
                {
                    Instanced.transform.SetParent(r2.transform);
                    Instanced.GetComponent<SpriteRenderer>().sortingOrder=row+1;
                }
                Instanced.transform.localScale = SpriteSize;
                Instanced.transform.SetAsLastSibling();
                // Set after parenting, so the final position is relative to IslandParent under
                // MapRootObject.
                Instanced.transform.localPosition=LocalPos;
                // Names count row-major: hex (2,1) in a 5-wide map is Hex_7.
                Instanced.name = "Hex_" + ID_Counter;
                HexMatrix[x, z] = Instanced;
                CurrentPos.Set(CurrentPos.x + HexagonX, 0, CurrentPos.z);
                ID_Counter++;
            }
            // Resets x to the left edge and steps one row down in z.
            CurrentPos.Set(StartPosition.x, 0, CurrentPos.z - HexagonD);
            row+=2;
        }
    }

    /// <summary>
    /// Offsets in order 0 to 5 around (x,y) at the given radius; for example (3,3), index 1 and
    /// radius 2 give (5,1). Any index outside 0..5 returns (0,0).
    /// </summary>
    public Vector2 getNearHex(int x,int y,int index,int radius)
    {
        if (index < 0 || index >= 6)
        {
            return new Vector2(0,0);
        }
                
        if (index == 0){
            return new Vector2(x+radius,y);
        }else if (index == 1){
            return new Vector2(x+radius,y-radius);                   
        }else if (index == 2){
            return new Vector2(x,y-radius);           
        }else if (index == 3){
            return new Vector2(x- radius,y- radius);                   
        }else if (index == 4){
            return new Vector2(x - radius, y );           
        }else if (index == 5){
            return new Vector2(x , y + radius);                   
        }
        return new Vector2(0,0);
    }

    /// <summary>
    /// Stores Scale and blocks pressing until Update allows it again.
    /// </summary>
    public void SetScale(float scale)
    {
        AllowPress = false;
        Scale = scale;
    }

    public void DisableScroll()
    {
        MapScroll.horizontal=false;
        MapScroll.vertical=false;
    }

    public void EnableScroll()
    {
        MapScroll.horizontal=true;
        MapScroll.vertical=true;
    }

    /// <summary>
    /// The passed dir is replaced by the ScrollRect velocity. ScrollObject moves against it on x
    /// and z, then gets clamped; velocity (100,0) with a deltaTime of 0.02 moves x by -0.04.
    /// </summary>
    public void OnScroll(Vector2 dir)
    {
        if (BattleInterface.Instance.IgnoreInput)
            return;

        dir = MapScroll.velocity;

        float minY = -(ScreenHeight * 0.5f) + BottomOffset;
        float maxY = ScreenHeight * 0.5f;
        float minX = -(ScreenWidth * 0.5f);
        float maxX = ScreenWidth * 0.5f;
        float xOffset = (MapSize.x * 0.5f) * Scale;
        float yOffset = (MapSize.y * 0.5f) * Scale;

        Vector3 localPos = ScrollObject.transform.localPosition;
        Vector3 position = ScrollObject.transform.position;

        position.x -= dir.x * CameraSpeed * Time.deltaTime;
        position.z -= dir.y * CameraSpeed * Time.deltaTime;
        ScrollObject.transform.position = position;
        NormalizeMapPosition();
    }

    /// <summary>
    /// On mobile, pressing is allowed only with exactly one touch. On desktop, a left click allows
    /// it, and nothing here clears it again.
    /// </summary>
    private void Update()
    {
        if (Application.isMobilePlatform)
        {
            if (Input.touchCount == 1)
            {
                AllowPress = true;
            }
            else
            {
                AllowPress = false;
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            AllowPress = true;
        }
    }


    /// <summary>
    /// Clamps after all Update calls, overriding any movement made this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (!MapLoaded) return;
        NormalizeMapPosition();
    }

    public void NormalizeMapPosition()
    {
        ScrollObject.transform.position=NormalizePosition(ScrollObject.transform.position);
    }

    /// <summary>
    /// fixOffset tightens the bounds by up to 2.5 units; at zoom 0.5, x is held within
    /// [StartPos.x+2.5, EndPos.x-2.5] and z within [EndPos.z+2.5, StartPos.z-2.5]. If the x bounds
    /// cross, the later EndPos check wins. While input is ignored, the position is returned
    /// unchanged.
    /// </summary>
    public Vector3 NormalizePosition(Vector3 cameraPos)
    {
        float zoom=zoomComponent.GetZeroOneZoom();//0.5...0
        float fixOffset=zoom * 5f;
        if (BattleInterface.Instance.IgnoreInput)
        {
            return cameraPos;
        }
        
        if (cameraPos.x < StartPos.x + fixOffset)
        {
            cameraPos = new Vector3(StartPos.x + fixOffset, cameraPos.y, cameraPos.z);
        }
        if (cameraPos.x > EndPos.x - fixOffset)
        {
            cameraPos = new Vector3(EndPos.x - fixOffset, cameraPos.y, cameraPos.z);
        }
        //limit land by Z
        if (cameraPos.z > StartPos.z - fixOffset)
        {
            cameraPos = new Vector3(cameraPos.x, cameraPos.y, StartPos.z - fixOffset);
        }
        if (cameraPos.z < EndPos.z + fixOffset)
        {
            cameraPos = new Vector3(cameraPos.x, cameraPos.y, EndPos.z + fixOffset);
        }
        return cameraPos;
    }

    /// <summary>
    /// Raycasts through the EventSystem at the mouse and returns the first hit carrying MapObject,
    /// or null.
    /// </summary>
    private GameObject GetSelectedObject()
    {
        PointerEventData pointerData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        foreach (RaycastResult res in results)
        {
            if (res.gameObject.GetComponent<MapObject>())
            {
                return res.gameObject;
            }
        }
        return null;
    }


    public void OnPress()
    {
      

    }

    /// <summary>
    /// World position of hex (X,Z); out-of-range indices throw.
    /// </summary>
    public Vector3 GetHexPos(int X,int Z){
        return HexMatrix[X, Z].transform.position;
    }
    /// <summary>
    /// Both flags select the last column and row, LastOnX alone selects (last, 0), and any other
    /// combination, including both false, selects (0, last row).
    /// </summary>
    public Vector3 GetHexPos(bool LastOnX,bool LastOnY){
        if(LastOnX&&LastOnY){
            return HexMatrix[HexMatrix.GetLength(0)-1,HexMatrix.GetLength(1)-1].transform.position;
        }
        if(LastOnX){
            return HexMatrix[HexMatrix.GetLength(0)-1,0].transform.position;
        }else{
            return HexMatrix[0, HexMatrix.GetLength(1)-1].transform.position;
        }
    }

}
