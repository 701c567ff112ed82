/*
 * Runs one battle scene, from loading the map to deciding who won. Start builds tables of shared
 * animation examples and then waits for the map to load. Outside the editor it then builds the
 * occupancy grid and spawns the enemy, either from an online opponent's saved army or from the
 * map's generation points. CreateSquad builds every squad; callers register the result in
 * MySquads, EnemySquads and AllSquads, and targeting, rewards, victory checks and cleanup all read
 * those lists. StartBattle activates the squads and, unless DontEndTheGame was called first, polls
 * CheckFightFinish every two seconds. Team 1 is the player and team 2 the enemy throughout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using ULogger;
using System;
using Spine.Unity;
using Spine;

/// <summary>
/// Main class in battle. Initializes and controlls all battle.
/// </summary>
public class BattleController : MonoBehaviour {
    /// <summary>
    /// Singleton reference assigned in Awake. CreateSquad and LookForTargetSquad also reach the
    /// lists through it rather than through this.
    /// </summary>
    public static BattleController Instance;
    /// <summary>
    /// Raised by ResumeTime after Pause is cleared.
    /// </summary>
    public static System.Action OnTimeResume;
    public static System.Action OnMapLoaded;

    public GameObject SoldierPrefab;
    public GameObject Unit1Independent;
    public GameObject SquadPrefab;
    /// <summary>
    /// Indexed by unit category minus one in CreateSquad, so it needs an entry for each category
    /// from 1 to 4. Used for soldiers that are not independent.
    /// </summary>
    public List<GameObject> FastSoldierList;
    /// <summary>
    /// Prefabs for independent soldiers, also indexed by category minus one. Entry 3 (category 4)
    /// also supplies the animation list read by LoadAnimationCodes.
    /// </summary>
    public List<GameObject> CompleteSoldierList;
    public GameObject ObstacleObject;

    public GameObject FirePrefab;
    public GameObject ArmyRoot;

    public int MaxCount;
    /// <summary>
    /// Per-soldier chance in CreateSquad, compared against UnityEngine.Random.value, that a soldier
    /// is built from CompleteSoldierList as independent. Category 4 soldiers are independent
    /// whatever this holds.
    /// </summary>
    static float IndependentFactor;
    /// <summary>
    /// Set to true when SetTargetMode enters target selection; only ResumeTime clears it.
    /// </summary>
    public static bool Pause;

    /// <summary>
    /// Incremented by each FindShortPath call. Cells are stamped with it, so values left in a cell
    /// by an earlier search can be overwritten whatever their size.
    /// </summary>
    private int SearchCounterID;
    public GameObject[] ObstacleList = new GameObject[1];
    /// <summary>
    /// Every hero made by CreateSquad is added here. AnimationFinished scans this list to forward
    /// animation completions.
    /// </summary>
    private List<HeroAI> UnitList = new List<HeroAI>();
    /// <summary>
    /// Maps codes of the form "Name.UnitType.Projection" (for example "Shoot.1.3") to the example
    /// character that plays that animation. Non-independent soldiers follow these examples through
    /// AddOrFollow.
    /// </summary>
    private Dictionary<string, AnimCharacter> AnimationExamples = new Dictionary<string, AnimCharacter>();
    public GameObject ExampleRoot;
    public List<UnitExample> UnitPrefabs = new List<UnitExample>();
    /// <summary>
    /// Names used by LoadExamples for unit types 1 and 2.
    /// </summary>
    private string[] AnimationNamesType1 = new string[8] { "Walk", "Idle", "Shoot", "Reload1", "Reload2", "Reload3", "Dead", "Kick" };
    private string[] AnimationNamesType2 = new string[7] { "Walk", "Idle", "Shoot", "Reload1", "Reload2", "Reload3", "Dead" };
    /// <summary>
    /// Names used by LoadExamples for every unit type other than 1, 2 and 4.
    /// </summary>
    private string[] AnimationNamesType3 = new string[6] { "Walk", "Idle", "Reload", "Dead", "Kick", "Shoot" };
    /// <summary>
    /// Names registered for type 4 by LoadAnimationCodes, because LoadExamples skips type 4.
    /// </summary>
    private string[] AnimationNamesType4 = new string[5] { "Walk", "Idle", "Dead", "Shoot", "Ready" };
    /// <summary>
    /// Entries use the order "UnitType.Name" (for example "3.Kick"), not the example-code order. A
    /// matching pair gets no example instance in LoadExamples.
    /// </summary>
    public List<string> ExceptionAnimations = new List<string>();
    /// <summary>
    /// While true, CheckFightFinish does not declare a win even when no enemy squad has living
    /// soldiers.
    /// </summary>
    public bool SpawnInActon;

    public List<Squad> EnemySquads;
    public List<Squad> MySquads;
    /// <summary>
    /// Holds the squads of both teams. Each spawn path adds a squad to its team list and to this
    /// one.
    /// </summary>
    public List<Squad> AllSquads;

    public GameObject PlayerBase;
    public GameObject EnemyBase;

    /// <summary>
    /// Centre angles of the eight facing sectors, measured clockwise from +z. Projection n is
    /// centred on (n - 1) × 45 degrees.
    /// </summary>
    private static float proj_angle_1 = 0;
    private static float proj_angle_2 = 45;
    private static float proj_angle_3 = 90;
    private static float proj_angle_4 = 135;
    private static float proj_angle_5 = 180;
    private static float proj_angle_6 = 225;
    private static float proj_angle_7 = 270;
    private static float proj_angle_8 = 315;
    /// <summary>
    /// Half the width of a 45-degree sector. A direction counts as projection n when it lies within
    /// 22.5 degrees of that projection's centre.
    /// </summary>
    private const float half_zone = 22.5f;

    public HeroAI TestUnit;
    public static int ObstacleCount;

    int SquadCount;
    static bool debug_mode;
    public GameObject CellPrefab;
    public List<BlockZone> BlockZones = new List<BlockZone>();
    public GameObject HolePrefab;
    public Fog fog;
    /// <summary>
    /// Cleared in Start and set by CheckFightFinish once the result is decided. After that, later
    /// polls do nothing.
    /// </summary>
    public static bool FightFinished;
    /// <summary>
    /// True by default. DontEndTheGame clears it, and it is read only when StartBattle runs, so it
    /// must be cleared before then.
    /// </summary>
    private bool endGame = true;
    public Material BannerMaterial;
    /// <summary>
    /// Starts as a 10 × 10 placeholder. CreateGrid replaces it with the full map grid, but only
    /// outside editor mode.
    /// </summary>
    public Cell[,] CheckGrid = new Cell[10, 10];
    /// <summary>
    /// Debug sprites, one per cell. The path methods check the bounds and skip null entries before
    /// colouring, so this can stay smaller than CheckGrid.
    /// </summary>
    public GameObject[,] SpriteGrid = new GameObject[10, 10];
    public bool BattleStarted;

    /// <summary>
    /// World area covered by CheckGrid, measured from the InitPosition corner. With a CellSize of
    /// 0.25 this gives 1600 × 1600 cells.
    /// </summary>
    private Vector2 MapSize = new Vector2(400, 400);
    private Vector3 InitPosition = new Vector3(-60f, 0, -60f);
    /// <summary>
    /// World to cell conversion throughout is index = (int)((coordinate - InitPosition) /
    /// CellSize). For example, x = -59.6 gives 0.4 / 0.25 = 1.6, which truncates to cell 1.
    /// </summary>
    public float CellSize = 0.25f;

    [Header("Squad Collisions")]
    public float Range;
    public float Strenght;

    [Header("Global Mechanics")]
    public int ReloadStep;
    public int MaxRandomReload;
    public float ReinforcementSpawnDistance;
    public float MinReinforcementMapBorderDistance;
    public float SquadTargetImageDissapearTime;
    /// <summary>
    /// Marker instantiated at the destination of a reinforcement squad in CreateSquad.
    /// </summary>
    public GameObject SquadMovePoint;

    [Header("Tournament Setting")]
    public float MyReinforcementPoints = 100f;
    public float EnemyReinforcementPoints = 100f;
    /// <summary>
    /// Budget that ReinforcementSpawnRequest draws the cost of each enemy reinforcement from.
    /// </summary>
    public float EnemyArmyPoints;
    /// <summary>
    /// Spawn-order value to look for next. It cycles through 1, 2, 3, 4 and wraps from 4 back to 1.
    /// </summary>
    public int ReinforcementTryGetIndexValue = 1;
    /// <summary>
    /// Enemy units with a non-zero SpawnOrder, collected by LoadEnemyArmy and searched by spawn
    /// order.
    /// </summary>
    public List<ArmyInfo> EnemyTournamentReinforcementArmy = new List<ArmyInfo>();

    public Material MapMaterial;
    public Material HeroDefaultMaterial;
    public Material HeroGreenOutline;
    public Material HeroRedOutline;

    [SerializeField]
    [Header("Sounds")]
    SoundData startBattle;
    [SerializeField]
    SoundData placeSquad;

    /// <summary>
    /// Spawns one queued enemy reinforcement, but only if its unit cost is above zero and no
    /// greater than EnemyArmyPoints. For example, with 10 points and a cost of 6 the squad spawns
    /// and 4 points remain, so the next 6-point unit is refused. The squad starts at the PvP enemy
    /// base, heads for the player zone and is active at once. The entry stays in the queue; only
    /// the order index moves on.
    /// </summary>
    public void ReinforcementSpawnRequest()
    {
        int Points = 0;
        ArmyInfo info = CheckForEnemyReinforcement(out Points);
        // A null result means none of the order values tried has a queued unit, and nothing is
        // spent.
        if (info != null)
        {
            if (Points > 0)
            {
                if(EnemyArmyPoints >= Points)
                {
                    var Squad = CreateSquad(BattleMap.Instance.GetPvPEnemyBase(), PlayerZone.Instance.ZoneRect.transform.position, 2, info, true, false);
                    EnemySquads.Add(Squad);
                    AllSquads.Add(Squad);
                    // Cost is deducted only after the squad has been created and registered.
                    EnemyArmyPoints -= Points;

                    // Advancing after a spawn makes the next request look for the next order value
                    // first.
                    ReinforcementTryGetIndexValue += 1;

                    if (ReinforcementTryGetIndexValue > 4)
                        ReinforcementTryGetIndexValue = 1;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first queued unit found, together with its command-point cost, trying three
    /// order values starting at ReinforcementTryGetIndexValue. For example, starting at 3 it tries
    /// 3, then 4, then wraps to 1. With four order values in use, a single call therefore never
    /// reaches one of them. Each miss advances the shared index, so a call that finds nothing
    /// leaves it three steps further on.
    /// </summary>
    public ArmyInfo CheckForEnemyReinforcement(out int Cost)
    {
        Cost = 0;
        ArmyInfo TryTransfer = null;
        // Runs exactly three times, for i equal to 1, 2 and 3.
        for (int i = 1; i < 4; i++)
        {
            TryTransfer = TrySpawnReinforcement(ReinforcementTryGetIndexValue);
            if (TryTransfer != null)
            {
                var Unit = BalanceController.Instance.GetUnitInfo(TryTransfer.TypeID);
                // The cost comes from the balance table for the unit's TypeID, not from the queued
                // entry.
                Cost = Unit.command_points;
                return TryTransfer;
            }

            // Only reached on a miss, so a hit leaves the index pointing at the order value it
            // found.
            ReinforcementTryGetIndexValue += 1;

            if (ReinforcementTryGetIndexValue > 4)
                ReinforcementTryGetIndexValue = 1;
        }

        return null;
    }

    /// <summary>
    /// Only looks up: returns the first queued entry whose SpawnOrder equals OrderValue, or null if
    /// there is none. Nothing is removed or created.
    /// </summary>
    public ArmyInfo TrySpawnReinforcement(int OrderValue)
    {
        if (EnemyTournamentReinforcementArmy.Count > 0)
        {
            foreach (var Army in EnemyTournamentReinforcementArmy)
            {
                if (Army.SpawnOrder == OrderValue)
                {
                    return Army;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Registers codes "Name.4.Projection" for the category-4 prefab's animation components. These
    /// are the prefab's own components, not instantiated copies. A key that already exists is kept,
    /// so entries added earlier by LoadExamples are never replaced.
    /// </summary>
    public void LoadAnimationCodes()
    {
        GameObject Unit1 = CompleteSoldierList[3];
        AnimCharacter[] AnimationList = Unit1.GetComponent<AnimCollection>().AnimationList;
        string Code = string.Empty;
        // Each animation component is paired with every type-4 name, so one component stands in
        // for all five of its animations.
        foreach (AnimCharacter Anim in AnimationList)
            foreach (string Name in AnimationNamesType4)
            {
                Code = Name + ".4." + Anim.Projection;
                if (!AnimationExamples.ContainsKey(Code))
                {
                    AnimationExamples.Add(Code, Anim);
                }
            }
    }

    /// <summary>
    /// Shares EnemyReinforcementPoints equally among the player's squads using integer division.
    /// For example, 100 points over 3 squads gives 33 each, and the remainder is dropped. With no
    /// squads the loop body never runs, so no division by zero happens.
    /// </summary>
    public void CalculateMySquadPvpReward()
    {
        foreach (var Squad in MySquads)
        {
            // The cast applies to the points before dividing, so the division is done on integers.
            Squad.Reward = (int)EnemyReinforcementPoints / MySquads.Count;
        }
    }

    /// <summary>
    /// Gives each enemy squad an equal share of MyReinforcementPoints and shows it on the squad's
    /// banner. A share of zero, for example 100 points over 120 squads, hides the banner's reward
    /// object instead.
    /// </summary>
    public void CalculateEnemySquadPvpReward()
    {
        foreach (var Squad in EnemySquads)
        {
            // Integer division, as in CalculateMySquadPvpReward.
            Squad.Reward = (int)MyReinforcementPoints / EnemySquads.Count;

            Squad.Banner.InitializeReward(Squad.Reward);
            // Only a non-zero share leaves the reward object visible.
            if (Squad.Reward != 0)
            {
                Squad.Banner.InitializeReward(Squad.Reward);
            }
            else
            {
                if (Squad.Banner.RewardObject.activeInHierarchy)
                {
                    Squad.Banner.RewardObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Registers the singleton before any Start runs, so other components can use Instance from
    /// their own Start.
    /// </summary>
    void Awake()
    {
        Instance = this;
        // Restores the normal time scale in case an earlier scene changed it.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Order matters here. The example tables are built before map loading starts, so every squad
    /// spawned afterwards can look up its animation codes. The static flags FightFinished and
    /// SpellPoints are reset because static values carry over from an earlier battle.
    /// </summary>
    void Start()
    {
        // In the map editor the tutorial flag is cleared, which also lets SetTargetMode and the
        // camera move in WaitMapLoading behave as outside the tutorial.
        if (ArmyController.Instance.MapEditor)
            TutorialEngine.InProgress = false;
        SpellPoints = 0;
        FightFinished = false;
        // LoadExamples runs first; LoadAnimationCodes then only adds keys that are still missing.
        LoadExamples();
        LoadAnimationCodes();

        // The map's loading state is polled over several frames, so the rest of the setup runs
        // inside a coroutine rather than inside Start.
        StartCoroutine(WaitMapLoading());
    }

    /// <summary>
    /// Polls BattleMap every 0.05 s until it reports loaded. Outside the editor it then builds the
    /// full grid before initializing the map; the editor uses the default map and keeps the 10 × 10
    /// placeholder grid. Armies are spawned, the loading screen fades and, outside the editor and
    /// the tutorial, the intro camera move starts.
    /// </summary>
    public IEnumerator WaitMapLoading()
    {

        float wait_time = 0;
        // Waits without a limit; if the map never loads, this coroutine never reaches the setup
        // below.
        while (!BattleMap.Instance.IsLoaded())
        {
            wait_time += 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        // CreateGrid runs before InitializeMap, so the map can already mark cells in the new grid.
        if (MainController.Instance.MapMode != MainController.MapModes.Editor)
        {
            CreateGrid();
            BattleMap.Instance.InitializeMap();

        }
        else
        {
            // The grid is not rebuilt on this path.
            BattleMap.Instance.InitializeDefMap();
        }


        // Spawning comes after map initialization because the enemy spawn points and the PvP base
        // come from BattleMap.
        LoadBattleMap();
        MainController.Instance.FadeLoadingScreen();

        if (MainController.Instance.MapMode != MainController.MapModes.Editor && !TutorialEngine.InProgress)
            StartCoroutine(BattleInterface.Instance.BattleCameraRout(20.0f, 1.0f, true));

        yield return null;
    }

    /// <summary>
    /// Chooses the enemy source for this battle. PVP, ClanWar and Raid load the online opponent's
    /// army; every other type, including the CityCapture default used when MainController is
    /// absent, spawns from the map's generation points. The fog is sized to the map afterwards,
    /// outside the editor only.
    /// </summary>
    public void LoadBattleMap()
    {
        BattleType BattleType = BattleType.CityCapture;
        // Without MainController the battle type stays CityCapture.
        if (MainController.Instance != null)
        {
            BattleType = MainController.CurrentBattleType;
        }

        // These three types spawn from OnlineBuffer data instead of the map's generation points.
        if (BattleType == BattleType.PVP || BattleType == BattleType.ClanWar || BattleType == BattleType.Raid)
        {
            LoadEnemyArmy(EnemyBasePoint);
        }
        else
        {
            CreateTestArmy();
        }

        BattleInterface.Instance.UpdatePointsUI();
        debug_mode = false;
        Vector2 Size = BattleMap.Instance.GetMapSize();

        // The fog takes the map size reported by BattleMap, read in the line before.
        if(MainController.Instance.MapMode != MainController.MapModes.Editor)
        {
            fog.Initialize(Size.x, Size.y);
        }
    }

    /// <summary>
    /// Leaves target mode's pause and notifies any subscribers.
    /// </summary>
    public void ResumeTime()
    {
        Pause = false;
        if (OnTimeResume != null)
            OnTimeResume();
    }

    /// <summary>
    /// Spawns the online opponent's army around the PvP enemy base. Each saved position is rotated
    /// 220 degrees about the vertical axis and added to the base. For example, (0, 0, 5) becomes
    /// about (-3.21, 0, -3.83). Units with SpawnOrder 0 appear at once, active and heading for the
    /// player zone; the rest wait in EnemyTournamentReinforcementArmy. The enemy rewards are worked
    /// out only after all squads exist, because each share depends on the squad count.
    /// </summary>
    public void LoadEnemyArmy(Vector3 pos)
    {
        Vector3 EnemyBase = BattleMap.Instance.GetPvPEnemyBase();

        Vector3 forwardTFuture = BattleInterface.Instance.GreenZoneCollider.transform.position - EnemyBase;
        forwardTFuture = forwardTFuture.normalized;

        Vector3 crossRes = Vector3.Cross(forwardTFuture, Vector3.up);

        Vector3 boardCenter = EnemyBase;
        // The same 220 degrees is stored as each squad's Rotation, so the formation in CreateSquad
        // turns with the layout.
        Quaternion rotation = Quaternion.AngleAxis(220, Vector3.up);

        foreach (var UnitInfo in OnlineBuffer.Instance.CurrentEnemy.UserUnits)
        {
            int id = UnitInfo.Value.unitID;
            var Unit = BalanceController.Instance.GetUnitInfo(id);
            // Saved positions are relative to the base, so they are rotated first and then offset.
            Vector3 vector = rotation * UnitInfo.Value.UnitPosition;

            ArmyInfo info = new ArmyInfo();
            info.Level = OnlineBuffer.Instance.CurrentEnemy.GetUnitLevel(id);
            info.TypeID = id;
            info.Rotation = 220;
            info.SpawnOrder = UnitInfo.Value.SpawnOrder;
            Vector3 currentPoint = (EnemyBase + vector);

            // Order 0 means the unit is placed at the start of the battle; any other value is
            // queued for ReinforcementSpawnRequest.
            if(info.SpawnOrder == 0)
            {
                Squad Squad = BattleController.Instance.CreateSquad(currentPoint, PlayerZone.Instance.ZoneRect.transform.position, 2, info, true, false);
                Squad.InitialPos = currentPoint;
                EnemySquads.Add(Squad);
                AllSquads.Add(Squad);
            }
            else
            {
                // Queued entries keep their level and type, so a later spawn uses the same stats.
                EnemyTournamentReinforcementArmy.Add(info);
            }
        }

        // Runs once after every squad exists, since each reward is an equal share of the total.
        CalculateEnemySquadPvpReward();
    }

    /// <summary>
    /// Returns a slow oscillation: sin((Time.time + p) / 2), which repeats about every 12.57 s,
    /// clamped to ±0.15. Because the clamp is far below 1, the output sits at a limit for most of
    /// each cycle and moves only near the zero crossings. Offsetting by p puts callers out of phase
    /// with one another.
    /// </summary>
    public float GetSin(float p)
    {
        float res = Mathf.Sin((Time.time + p) / 2);
        // Clamping caps the swing at 0.15 whatever the phase.
        res = Mathf.Clamp(res, -0.15f, 0.15f);

        return res;
    }

    /// <summary>
    /// Allocates one fresh Cell per grid square over the whole MapSize area. With 400 / 0.25 that
    /// is 1600 × 1600, or 2,560,000 cells.
    /// </summary>
    void CreateGrid()
    {
        // Truncation drops any part of a cell left over at the far edge of the map.
        int lenghtX = (int)(MapSize.x / CellSize);
        int lenghtY = (int)(MapSize.y / CellSize);

        // Replacing the array drops everything stored in the previous grid.
        CheckGrid = new Cell[lenghtX, lenghtY];

        Vector3 currentPos = InitPosition;
        for (int i = 0; i < lenghtX; i++)
        {
            for (int j = 0; j < lenghtY; j++)
            {
                CheckGrid[i, j] = new Cell();
                currentPos.z += CellSize;
            }

            currentPos.x += CellSize;
            currentPos.z = InitPosition.z;
        }
    }

    /// <summary>
    /// Clears the cell's hero and stores state as 0 for zero or negative input and 1 for positive
    /// input. The indices must already be valid grid indices.
    /// </summary>
    public void SetCellStateZero(int indexX, int indexY, int state)
    {
        Cell c = CheckGrid[indexX, indexY];
        c.HeroID = 0;
        if (state <= 0)
            c.state = 0;
        if (state > 0)
            c.state = 1;
        CheckGrid[indexX, indexY] = c;
    }

    /// <summary>
    /// Marks the cell under pos as occupied (state 1) or free (state 0) by HeroID and returns the
    /// cell indices. For example, pos (-50, 0, -40) gives (10 / 0.25, 20 / 0.25) = (40, 80). pos
    /// must lie inside the map area: a coordinate below InitPosition or beyond 340 gives an index
    /// outside the array.
    /// </summary>
    public Vector2 SetCellState(Vector3 pos, int HeroID, int state)
    {
        // Only x and z are used; height is ignored.
        Vector2 currentCell = new Vector2(pos.x - InitPosition.x, pos.z - InitPosition.z);

        // A cast truncates toward zero, so x = -60.1 gives (int)(-0.4) = 0 rather than -1, while x
        // = -60.3 gives (int)(-1.2) = -1.
        int indexX = (int)(currentCell.x / CellSize);
        int indexY = (int)(currentCell.y / CellSize);

        // The cell is read, changed and stored back into the grid.
        var currCell = CheckGrid[indexX, indexY];
        currCell.HeroID = HeroID;


        if (state > 0)
            currCell.state = 1;
        else
        {
            currCell.state = 0;
        }

        // The value is written back so the change stays in the grid.
        CheckGrid[indexX, indexY] = currCell;

        return new Vector2(indexX, indexY);
    }

    /// <summary>
    /// Marks or clears the cell under pos as a static block and returns its indices. Blocked cells
    /// are skipped by the path search and by FindNextCell.
    /// </summary>
    public Vector2 SetCellBlock(Vector3 pos, bool value)
    {
        Vector2 currentCell = new Vector2(pos.x - InitPosition.x, pos.z - InitPosition.z);

        int indexX = (int)(currentCell.x / CellSize);
        int indexY = (int)(currentCell.y / CellSize);

        var currCell = CheckGrid[indexX, indexY];

        currCell.isBlock = value;
        CheckGrid[indexX, indexY] = currCell;
        return new Vector2(indexX, indexY);
    }

    /// <summary>
    /// Returns true only when the first collider hit by a ray from pos toward finalTarget is tagged
    /// "obstacle" and lies closer than obstacle_distance. Anything else hit first hides an obstacle
    /// behind it, and hits beyond 100 units are not seen.
    /// </summary>
    public bool CheckRaycastBlock(Vector3 pos, Vector3 finalTarget, float obstacle_distance)
    {
        Vector2 currentCell = new Vector2(pos.x - InitPosition.x, pos.z - InitPosition.z);
        Vector3 pos1 = pos;
        // Both ends are lifted to a height of 0.5, so the ray runs level with the ground.
        pos1.y = 0.5f;
        Vector3 target = finalTarget;
        target.y = 0.5f;
        Ray ray = new Ray(pos1, target - pos1);
        RaycastHit hit;
        
        // Only the first hit is examined.
        if (Physics.Raycast(ray, out hit, 100))
        {
            if (hit.collider.tag == "obstacle" && Vector3.Distance(pos1, hit.point) < obstacle_distance)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true when a ray cast straight down from a height of 5 above pos first hits a
    /// collider tagged "obstacle". The 100-unit reach is far more than the 10-unit drop, so
    /// anything below pos can be hit, not only the ground.
    /// </summary>
    public bool IsInCollider(Vector3 pos)
    {
        Vector3 pos1 = pos;
        // Starting above the point lets the ray hit an obstacle's top even when pos lies inside
        // it.
        pos1.y = 5f;
        Vector3 target = pos;
        target.y = -5.0f;
        Ray ray = new Ray(pos1, target - pos1);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100))
        {
            if (hit.collider.tag == "obstacle")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the distance from pos to the nearest obstacle's transform position and sets nearest
    /// to that position. With an empty ObstacleList it returns -1 and Vector3.zero. Every entry
    /// must be a live object, since its transform is read.
    /// </summary>
    public float GetDistanceToObstacle(Vector3 pos, out Vector3 nearest)
    {
        float dist = -1;
        Vector3 nearstPoint = Vector3.zero;
        bool res = false;
        
        // Distances are measured to each obstacle's centre, not to its surface.
        foreach (var obstacle in ObstacleList)
        {
            float dist2 = Vector3.Distance(obstacle.transform.position, pos);
            // The dist < 0 test lets the first obstacle always become the current best.
            if (dist2 < dist || dist < 0)
            {
                dist = dist2;
                nearstPoint = obstacle.transform.position;
                res = true;
            }
        }

        nearest = nearstPoint;
        return dist;
    }

    /// <summary>
    /// Returns 0 when the cell under pos is free or already held by HeroID, otherwise the cell's
    /// state, which the setters only ever set to 1. The newPos and block outputs are always pos and
    /// false. pos has the same in-map precondition as SetCellState.
    /// </summary>
    public int CheckThisPosition(Vector3 pos, int HeroID, Vector3 finalTarget, out Vector3 newPos, out bool block)
    {
        Vector2 currentCell = new Vector2(pos.x - InitPosition.x, pos.z - InitPosition.z);

        int indexX = (int)(currentCell.x / CellSize);
        int indexY = (int)(currentCell.y / CellSize);

        var currCell = CheckGrid[indexX, indexY];
        // A hero never blocks itself, so a unit standing still does not see its own cell as taken.
        if (currCell.state < 1 || currCell.HeroID == HeroID)
        {
            newPos = pos;
            block = false;
            return 0;
        }
        else
        {
            newPos = pos;
            block = false;
            return currCell.state;
        }
    }

    /// <summary>
    /// Inverse of the world-to-cell conversion, returning the cell's lower corner at height 0. For
    /// example, cell (40, 80) maps to (-50, 0, -40).
    /// </summary>
    public Vector3 ConvertCellToPos(Vector2 cellPos)
    {
        return new Vector3(cellPos.x * CellSize + InitPosition.x, 0, cellPos.y * CellSize + InitPosition.z);
    }

    /// <summary>
    /// Snaps a world position to its cell's corner. For example, x = -49.9 gives 10.1 / 0.25 =
    /// 40.4, which truncates to 40 and maps back to -50.
    /// </summary>
    public Vector3 ClampPosToCell(Vector3 pos)
    {
        Vector2 currCell = new Vector2(
            (int)((pos.x - InitPosition.x) / CellSize), 
            (int)((pos.z - InitPosition.z) / CellSize));
        return ConvertCellToPos(currCell);
    }

    /// <summary>
    /// Turns two world positions into cell indices and runs a grid path search. Each call takes a
    /// new SearchCounterID, so cell values left by earlier searches are overwritten. The returned
    /// cells run from the target side back toward the start.
    /// </summary>
    public List<Vector2> FindShortPath(Vector3 Pos, Vector3 finalTarget)
    {
        // Must change before FindPath so CheckThisCell can tell this search from earlier ones.
        SearchCounterID += 1;

        Vector2 target_vec = new Vector2(finalTarget.x - InitPosition.x, finalTarget.z - InitPosition.z);
        int finalX = (int)(target_vec.x / CellSize);
        int finalY = (int)(target_vec.y / CellSize);

        Vector2 current_vec = new Vector2(Pos.x - InitPosition.x, Pos.z - InitPosition.z);
        int initX = (int)(current_vec.x / CellSize);
        int initY = (int)(current_vec.y / CellSize);

        // Both ends are truncated to cells exactly as SetCellState does.
        return FindPath(SearchCounterID, initX, initY, finalX, finalY);
    }

    /// <summary>
    /// Visits every grid cell and, for those not blocked, assigns value 20000, SearhID 0 and state
    /// 0 through the loop variable. Blocked cells are left as they are.
    /// </summary>
    public void ResetCellStates()
    {
        Cell c;
        foreach (var cell in CheckGrid)
        {
            c = cell;
            if (!c.isBlock)
            {
                c.value = 20000;
                c.SearhID = 0;
                c.state = 0;
            }
        }
    }

    /// <summary>
    /// Visits every grid cell and assigns isBlock = false through the loop variable.
    /// </summary>
    public void ResetBlocks()
    {
        Cell c;
        foreach (var cell in CheckGrid)
        {
            c = cell;
            c.isBlock = false;
        }

        GameObject g;
        foreach (var cell in SpriteGrid)
        {
            g = cell;
        }
    }

    /// <summary>
    /// Resets every debug sprite that is not red to green with the label "0". Red sprites keep
    /// their colour and label. Every SpriteGrid entry must exist and carry a SpriteRenderer and a
    /// DebugCell.
    /// </summary>
    public void ResetSpriteStates()
    {
        GameObject g;
        foreach (var cell in SpriteGrid)
        {
            g = cell;
            // Red sprites are left alone, so they keep their marking across resets.
            if (g.GetComponent<SpriteRenderer>().color != Color.red)
            {
                g.GetComponent<DebugCell>().Label.text = "0";
                g.GetComponent<SpriteRenderer>().color = Color.green;
            }
        }
    }

    /// <summary>
    /// Runs a flood fill from the start cell and then walks back from the target. The search budget
    /// is three times the straight-line cell distance, with a minimum of 10. For example, start (0,
    /// 0) and target (3, 4) give 5 × 3 = 15; start (0, 0) and target (1, 1) give about 4.24, raised
    /// to 10. The target's debug sprite, if there is one, turns blue.
    /// </summary>
    public List<Vector2> FindPath(int SearchID, int initX, int initY, int finalX, int finalY)
    {
        Vector3 vec = new Vector2(finalX - initX, finalY - initY);
        vec = vec.normalized * 1.2f;

        bool b = false;
        int indexX = initX;
        int indexY = initY;

        float f_init_x = initX;
        float f_init_y = initY;

        // Walks from the start toward the target in steps of 1.2 cells, rounding to the nearest
        // cell, until it lands on a cell that is not blocked. The walk has no grid bound, so an
        // unblocked cell must lie along that line.
        while (!b)
        {
            f_init_x += vec.x;
            f_init_y += vec.y;

            indexX = Mathf.RoundToInt(f_init_x);
            indexY = Mathf.RoundToInt(f_init_y);
            Cell c = CheckGrid[indexX, indexY];
            if (!c.isBlock)
            {
                b = true;
            }
        }

        indexX = finalX;
        indexY = finalY;

        // Measured in cells, not world units.
        float dist = Vector2.Distance(new Vector2(indexX, indexY), new Vector2(initX, initY));
        dist *= 3;
        // Mathf.Clamp raises values below 10 to 10; larger values pass through, because the upper
        // bound is the value itself.
        dist = Mathf.Clamp(dist, 10, dist);

        // Fills cell values outward from the start; RestorePath then reads those values.
        CheckThisCell(SearchID, initX, initY, indexX, indexY, 0, (int)dist);
        if (indexX < SpriteGrid.GetLength(0) && indexY < SpriteGrid.GetLength(1) && SpriteGrid[indexX, indexY] != null)
        {
            GameObject g = SpriteGrid[indexX, indexY];
            g.GetComponent<SpriteRenderer>().color = Color.blue;
        }
        // The same budget caps the number of steps RestorePath takes.
        return RestorePath(initX, initY, indexX, indexY, (int)dist);
    }

    /// <summary>
    /// The eight neighbours, ordered clockwise from (1, 1). The order matters: CheckThisCell stops
    /// at the first neighbour that is the target or over budget, and RestorePath keeps the first
    /// neighbour found among equal values.
    /// </summary>
    Vector2[] CheckDirections = new Vector2[8] { new Vector2(1, 1), new Vector2(1, 0), new Vector2(1, -1), new Vector2(0, -1), new Vector2(-1, -1), new Vector2(-1, 0), new Vector2(-1, 1), new Vector2(0, 1) };

    /// <summary>
    /// Starts at the target and steps each time to the neighbour whose value is below the lowest
    /// value seen so far. It stops when any neighbour is the start cell, or after MaxDistance + 1
    /// steps. The list runs from the target side toward the start; the target cell itself is not
    /// added at the beginning.
    /// </summary>
    private List<Vector2> RestorePath(int initX, int initY, int finalX, int finalY, int MaxDistance)
    {
        List<Vector2> PathList = new List<Vector2>();

        Vector2 states = new Vector2(finalX, finalY);
        int indX = finalX;
        int indY = finalY;

        // MinValue is not reset between steps, so each step must go strictly below every value met
        // earlier on the walk.
        float initValue = CheckGrid[finalX, finalY].value;
        float MinValue = initValue;

        int CurrX = finalX;
        int CurrY = finalY;
        int lastX = finalX;
        int lastY = finalY;

        bool end = false;

        int Counter = 0;
        // If no neighbour has a lower value, the current cell is appended again on each pass until
        // the step limit ends the loop.
        while (!end)
        {
            lastX = CurrX;
            lastY = CurrY;

            foreach (var item in CheckDirections)
            {
                indX = lastX + (int)item.x;
                indY = lastY + (int)item.y;

                if (indX < CheckGrid.GetLength(0) &&
                    indY < CheckGrid.GetLength(1) &&
                    indX >= 0 && indY >= 0)
                {
                    Cell cell = CheckGrid[indX, indY];
                    float cell_value = cell.value;

                    // Finding the start ends the walk at once; neighbours after it in
                    // CheckDirections are not examined.
                    if (indX == initX && indY == initY)
                    {
                        end = true;
                        break;
                    }

                    // Blocked cells are never chosen, whatever their value.
                    if (!cell.isBlock && cell_value < MinValue)
                    {
                        MinValue = cell_value;

                        CurrX = indX;
                        CurrY = indY;
                    }
                }
            }

            states = new Vector2(CurrX, CurrY);
            // The cell is added even on the pass that finds the start.
            PathList.Add(states);

            indX = CurrX;
            indY = CurrY;

            if (indX < SpriteGrid.GetLength(0) && indY < SpriteGrid.GetLength(1) && SpriteGrid[indX, indY] != null)
            {
                GameObject g = SpriteGrid[indX, indY];
                g.GetComponent<SpriteRenderer>().color = Color.yellow;
            }

            // With a budget of 15, at most 16 cells are added.
            Counter++;
            if (Counter > MaxDistance)
            {
                end = true;
            }
        }

        return PathList;
    }

    /// <summary>
    /// Recursive depth-first fill. For each neighbour inside the grid, v is init_distance plus the
    /// step length: 1 for straight moves, about 1.414 for diagonal ones. A neighbour that is the
    /// target, or where v exceeds the budget, receives v and ends this call. Otherwise an unblocked
    /// neighbour is updated and explored further when v improves on its value, when its value is 0,
    /// or when it belongs to another search.
    /// </summary>
    private void CheckThisCell(int SearchID, int initX, int initY, int finalX, int finalY, float init_distance, int max_distance)
    {
        int MaxDistance = max_distance;
        foreach (var item in CheckDirections)
        {
            int newInitX = initX + (int)item.x;
            int newInitY = initY + (int)item.y;

            // Neighbours outside the grid are skipped, so the fill works at the map edges.
            if (newInitX < 0 || newInitY < 0 ||
               newInitX >= CheckGrid.GetLength(0) ||
               newInitY >= CheckGrid.GetLength(1))
            {
                continue;
            }

            Cell cell = CheckGrid[newInitX, newInitY];

            Vector2 pos = new Vector2(newInitX, newInitY);

            // For example, from (5, 5) with init_distance 2, neighbour (6, 6) gets 2 + 1.414 =
            // 3.414.
            float v = Vector2.Distance(pos, new Vector2(initX, initY));
            v = init_distance + v;

            // Returning here skips the remaining neighbours of this cell, not just this one. The
            // target receives a value even when it is blocked.
            if ((pos.x == finalX && pos.y == finalY) || v > MaxDistance)
            {
                cell.value = v;
                cell.SearhID = SearchID;
                CheckGrid[newInitX, newInitY] = cell;
                return;
            }
            else if (!cell.isBlock)
            {
                // A different SearhID counts as unvisited, so cells left by the last search are
                // overwritten at any value.
                if (v < cell.value || cell.value == 0 || SearchID != cell.SearhID)
                {
                    cell.value = v;
                    cell.SearhID = SearchID;

                    CheckGrid[newInitX, newInitY] = cell;

                    CheckThisCell(SearchID, newInitX, newInitY, finalX, finalY, v, max_distance);
                }
            }
        }
    }

    /// <summary>
    /// Returns the unblocked neighbour closest in a straight line to the final cell, or the start
    /// cell itself when all eight neighbours are blocked. It does not check bounds, so the start
    /// must not lie on the grid's edge. Ties go to the earlier direction in CheckDirections.
    /// </summary>
    public Vector2 FindNextCell(int initX, int initY, int finalX, int finalY)
    {
        float dist = -1;
        Vector2 states = new Vector2(initX, initY);


        foreach (var item in CheckDirections)
        {
            int newInitX = initX + (int)item.x;
            int newInitY = initY + (int)item.y;

            // A neighbour outside the grid makes this lookup throw.
            Cell cell = CheckGrid[newInitX, newInitY];

            if (!cell.isBlock)
            {
                Vector2 pos = new Vector2(newInitX, newInitY);
                float v = Vector2.Distance(pos, new Vector2(finalX, finalY));
                
                if (v < dist || dist == -1)
                {
                    dist = v;
                    states = new Vector2(newInitX, newInitY);
                }
            }
        }


        return states;
    }

    /// <summary>
    /// Returns the last squad in the opposing list: enemy squads for TeamId 1, the player's squads
    /// for any other value. It returns null when that list is empty, and it does not check whether
    /// the squad is alive.
    /// </summary>
    public Squad FindSquad(int TeamId)
    {
        Squad res = null;
        if (TeamId == 1)
        {
            foreach (var sq in EnemySquads)
            {
                res = sq;
            }
        }
        else
        {
            foreach (var sq in MySquads)
            {
                res = sq;
            }
        }

        return res;
    }

    /// <summary>
    /// Reset to 0 in Start.
    /// </summary>
    public int SpellPoints;

    /// <summary>
    /// Picks a target for hero among the living heroes of the opposing team; EnemyID 2 searches
    /// EnemySquads, any other value searches MySquads. TargetedValue counts how many attackers a
    /// hero already has. The first choice is the nearest hero in fire range with 1 or 2 attackers,
    /// then any hero with 0 to 3 attackers within 1.3 × fire distance, and otherwise the nearest
    /// living hero. A preferred pick is committed at once; a fallback is committed only if it is
    /// already in fire range.
    /// </summary>
    public void FindEnemy(Vector3 pos, float fire_distance, float blindSpot_distance, int EnemyID, HeroAI hero, out HeroAI Enemy, out bool AreTheyClose, Squad specificSquadTarget = null)
    {
        // Only the zero case is mapped to -1.
        if (blindSpot_distance == 0)
            blindSpot_distance = -1;
        AreTheyClose = false;
        float targeted_value = 1000f;
        Enemy = null;
        int MaxTargeted = 100;
        // With EnemyID 2, a non-null specificSquadTarget limits the search to that squad and drops
        // the distance limits of the first two tiers.
        if (EnemyID == 2)
        {
            float clamp_distance = 1000;

            HeroAI target_hero = null;
            HeroAI closest_hero = null;
            // For example, a fire distance of 10 allows second-tier targets up to 13.
            float min_distance_clamp = fire_distance + (fire_distance * 0.3f);

            foreach (var squad in EnemySquads)
            {
                if (specificSquadTarget != null && squad.GetInstanceID() != specificSquadTarget.GetInstanceID())
                {
                    continue;
                }

                // The two preferred tiers share targeted_value. For example, after a second-tier
                // hero at 8, a first-tier hero at 9 is not taken, because it is farther away.
                foreach (var j in squad.HeroList)
                {
                    if (j != null)
                    {
                        float dist = Vector3.Distance(j.ThisTransform.position, pos);
                        if ((dist <= fire_distance && j.TargetedValue > 0 && j.TargetedValue < 3) || (specificSquadTarget != null && j.TargetedValue > 0 && j.TargetedValue < 3) )/*Enemy in fire range*/
                        {
                            if (j.HP > 0 && dist <= targeted_value)
                            {
                                targeted_value = dist;
                                target_hero = j;
                            }
                        }
                        else if (dist <= min_distance_clamp && j.TargetedValue >= 0 && j.TargetedValue < 4 || ( specificSquadTarget != null && j.TargetedValue >= 0 && j.TargetedValue < 4))/*There is no enemies in range of fire, but they on acceptable distance*/
                        {
                            // Candidates here need 0 to 3 attackers and count even when nobody is
                            // attacking them yet.
                            if (dist <= targeted_value)
                            {
                                targeted_value = dist;
                                target_hero = j;
                            }
                        }
                        else if (dist <= clamp_distance || clamp_distance < 0 || specificSquadTarget != null)
                        {
                            // Reached only when both preferred tiers fail for this hero. Because
                            // clamp_distance starts at 1000 on this side, heroes farther than that
                            // are never picked unless a squad target is given.
                            if (j.HP > 0)
                            {
                                closest_hero = j;
                                clamp_distance = dist;
                                hero.HasActualTarget = false;
                            }
                        }
                    }
                }

                // A preferred target found in any earlier squad stays in Enemy while later squads
                // are scanned.
                if (target_hero != null)
                {
                    Enemy = target_hero;
                }
            }

            // Without a preferred target, the nearest fallback is returned even when it is out of
            // range. In that case HasActualTarget stays false and no attacker is recorded, so the
            // caller can move toward it first.
            if (target_hero == null)
            {
                Enemy = closest_hero;
                if (Enemy != null)
                {
                    // Range is measured from the hero's own transform, not from pos.
                    float Distance = Vector3.Distance(Enemy.transform.position, hero.transform.position);
                    if (Distance <= fire_distance)
                    {
                        hero.HasActualTarget = true;
                        target_hero = Enemy;
                        Enemy.TargetedValue += 1;
                        Enemy.Attackers.Add(hero);
                    }
                }
            }
            else
            {
                // Committing raises the target's attacker count, which steers other heroes' later
                // calls toward or away from it.
                Enemy = target_hero;
                Enemy.TargetedValue += 1;
                Enemy.Attackers.Add(hero);
                hero.HasActualTarget = true;
            }
        }
        else
        {
            // Starting at -1 lets the first hero that reaches the fallback test be taken, whatever
            // its distance.
            float clamp_distance = -1;
            HeroAI target_hero = null;
            HeroAI closest_hero = null;
            float min_distance_clamp = fire_distance + (fire_distance * 0.3f);

            foreach (var squad in MySquads)
            {
                foreach (var j in squad.HeroList)
                {
                    if (j != null)
                    {
                        float dist = Vector3.Distance(j.ThisTransform.position, pos);
                        // Unlike the EnemyID 2 side, a squad target does not widen the tiers here.
                        if (dist <= fire_distance && j.TargetedValue > 0 && j.TargetedValue < 3)/*Enemy in fire range*/
                        {
                            if (j.HP > 0)
                            {
                                if (dist <= targeted_value)
                                {
                                    targeted_value = dist;
                                    target_hero = j;
                                }
                                // Ends the scan of this squad's heroes at the first living
                                // in-range hero with 1 or 2 attackers.
                                break;
                            }
                        }
                        else if (dist <= min_distance_clamp && j.TargetedValue >= 0 && j.TargetedValue < 4)/*There is no enemies in range of fire, but they on acceptable distance*/
                        {
                            if (dist <= targeted_value)
                            {
                                targeted_value = dist;
                                target_hero = j;
                            }
                        }
                        else if (dist <= clamp_distance || clamp_distance < 0)
                        {
                            if (j.HP > 0)
                            {
                                closest_hero = j;
                                clamp_distance = dist;
                                hero.HasActualTarget = false;
                            }
                        }
                    }
                }

                if (target_hero != null)
                {
                    Enemy = target_hero;
                }
            }

            if (target_hero == null)
            {
                Enemy = closest_hero;
                if (Enemy != null)
                {
                    float Distance = Vector3.Distance(Enemy.transform.position, hero.transform.position);
                    if (Distance <= fire_distance)
                    {
                        hero.HasActualTarget = true;
                        target_hero = Enemy;
                        Enemy.TargetedValue += 1;
                        Enemy.Attackers.Add(hero);
                    }
                }
            }
            else
            {
                // AreTheyClose is set only on this side, when the committed target is closer than
                // 3 units.
                float dist = Vector3.Distance(pos, target_hero.ThisTransform.position);
                if (dist < 3)
                {
                    AreTheyClose = true;
                }
                Enemy = target_hero;
                Enemy.TargetedValue += 1;
                Enemy.Attackers.Add(hero);
                hero.HasActualTarget = true;
            }
        }

    }

    /// <summary>
    /// Moves from placement to combat. It activates every squad, hides the placement UI and settles
    /// rewards or army use, then removes the placement rectangles. Unless DontEndTheGame was called
    /// beforehand, it also schedules the win and loss check.
    /// </summary>
    public void StartBattle()
    {
        BattleStarted = true;

        foreach (var Squad in AllSquads)
        {
            // Squads created inactive during placement start acting only from here.
            Squad.ActiveFlag = true;
        }

        BattleInterface.Instance.PlacementImage.SetActive(false);
        BattleInterface.Instance.GreenZoneCollider.gameObject.SetActive(false);


        // In PvP and ClanWar the enemy's rewards were worked out at load time, so only the
        // player's side is calculated now.
        if (MainController.CurrentBattleType == BattleType.PVP || MainController.CurrentBattleType == BattleType.ClanWar)
        {
            CalculateMySquadPvpReward();
        }
        else
        {
            // Other battle types consume the placed squads from the player's army instead of
            // paying rewards.
            ArmyController.Instance.RemoveUsedSquads();
        }

        foreach (GameObject g in BattleInterface.Instance.SquadRects)
        {
            Destroy(g);
        }

        // The first check comes after 2 s and repeats every 2 s for the rest of the scene.
        if (endGame)
            InvokeRepeating("CheckFightFinish", 2.0f, 2.0f);

        // Delayed squads queued by CreateTestArmy start their spawn timing only now.
        ArmyController.Instance.SpawnDelayedSquads();

        BattleDataController.Instance.Initialize();
        if (EditDefenceController.Instance != null)
        {
            EditDefenceController.Instance.Canvas.gameObject.SetActive(false);
        }
        UISound.PlaySoundData(startBattle);
    }

    /// <summary>
    /// For each projection prefab of each UnitPrefabs entry, instantiates one looping example per
    /// animation name under ExampleRoot and registers it as "Name.UnitType.Projection". Unit type 4
    /// is skipped, and pairs listed in ExceptionAnimations get no instance. Each unit type and
    /// projection pair may appear only once across UnitPrefabs, because Dictionary.Add throws on a
    /// repeated code.
    /// </summary>
    public void LoadExamples()
    {
        // Examples are placed at local (100, 0, 0) and stacked 0.5 apart in height.
        Vector3 currentPos = new Vector3(100.0f, 0, 0);
        for (int i = 0; i < UnitPrefabs.Count; i++)
        {
            UnitExample Unit = UnitPrefabs[i];

            foreach (GameObject g in Unit.Projections)
            {
                string[] AnimationTypes = null;
                AnimCharacter AnimScript = g.GetComponent<AnimCharacter>();
                // Types 1 and 2 get eight names and every other type except 4 gets six.
                if (AnimScript.UnitType == 2 || AnimScript.UnitType == 1)
                {
                    AnimationTypes = AnimationNamesType1;
                }
                else if (AnimScript.UnitType == 4)
                {
                    // Type 4 codes come from LoadAnimationCodes instead.
                    continue;
                }
                else
                {
                    AnimationTypes = AnimationNamesType3;
                }

                foreach (var name in AnimationTypes)
                {
                    int UnitID = g.GetComponent<AnimCharacter>().UnitType;
                    // The exception key puts the type before the name, the reverse of the example
                    // code's order.
                    string Code = string.Empty + UnitID + "." + name;
                    if (ExceptionAnimations.Contains(Code))
                    {

                    }
                    else
                    {
                        // Each instance plays a single animation that soldiers following it copy,
                        // so one instance is needed per code.
                        GameObject G = Instantiate(g, Vector3.zero, Quaternion.identity);
                        G.transform.SetParent(ExampleRoot.transform);
                        G.transform.localScale = Vector3.one;
                        G.transform.localPosition = currentPos;



                        AnimCharacter c = G.GetComponent<AnimCharacter>();
                        c.IsExample = true;
                        int UnitType = c.UnitType;
                        int Projection = c.Projection;
                        // For example, type 1 facing projection 3 playing "Shoot" gives
                        // "Shoot.1.3".
                        string AnimationCode = name + "." + UnitType + "." + Projection;

                        c.SetExapleCode(AnimationCode);
                        G.GetComponent<SkeletonAnimation>().AnimationName = name;
                        G.GetComponent<SkeletonRenderer>().Example = true;

                        G.name = AnimationCode;

                        if (name == "Dead2")
                        {
                            G.GetComponent<SkeletonAnimation>().loop = false;
                        }

                        // Type 3's "Kick" example plays at three quarters of normal speed, and
                        // every soldier following it inherits that pace.
                        if (name == "Kick")
                        {
                            if (UnitType == 3)
                            {
                                G.GetComponent<SkeletonAnimation>().timeScale = 0.75f;
                            }
                        }

                        if (UnitType == 4)
                        {
                            G.GetComponent<SkeletonAnimation>().enabled = false;
                        }

                        // Registered under the same code that ChangeAnimation later passes to
                        // AddOrFollow.
                        AnimationExamples.Add(AnimationCode, c);
                        // The height step keeps examples from overlapping; every example shares x
                        // and z.
                        currentPos.y += 0.5f;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Kills exactly one living hero per squad in the Ready state: the first in HeroList with HP
    /// above 0. Its HP is set to 0, AliveCount drops by one and the hero is removed from HeroList.
    /// Squads in any other state are untouched.
    /// </summary>
    public void StartKilling()
    {
        foreach (var squad in AllSquads)
        {
            if (squad.CurrentState == SquadState.Ready)
            {
                List<HeroAI> ToRemove = new List<HeroAI>();
                int DamageVal = 0;
                // Removal waits until after this loop, because changing a List during foreach
                // throws.
                foreach (var hero in squad.HeroList)
                {
                    // DamageVal limits each call to one hero per squad.
                    if (hero.HP > 0 && DamageVal < 1)
                    {
                        hero.HP = 0;
                        squad.AliveCount -= 1;
                        if(!ToRemove.Contains(hero))
                            ToRemove.Add(hero);
                        DamageVal++;
                    }
                }

                // Removal only takes the hero out of the list; its GameObject stays in the scene.
                foreach(var hero in ToRemove)
                {
                    squad.HeroList.Remove(hero);
                }
            }
        }
    }


    /// <summary>
    /// Returns the squad nearest to pos on the ground plane, where pos.x and pos.y stand for world
    /// x and z. EnemyID 2 searches the enemy squads and any other value the player's. It returns
    /// null on an empty list and does not check whether a squad is alive.
    /// </summary>
    public Squad FindClosestEnemySqurd(Vector2 pos, int EnemyID)
    {

        if (EnemyID == 2)
        {
            float min_distance = -1;
            Squad res = null;

            foreach (var Squad in EnemySquads)
            {
                // Height is ignored by projecting each squad's position onto x and z.
                float dist = Vector2.Distance(pos, new Vector2(Squad.transform.position.x, Squad.transform.position.z));
                if (dist < min_distance || min_distance == -1)
                {
                    min_distance = dist;
                    res = Squad;
                }
            }
            return res;
        }
        else
        {
            float min_distance = -1;
            Squad res = null;

            foreach (var Squad in MySquads)
            {
                float dist = Vector2.Distance(pos, new Vector2(Squad.transform.position.x, Squad.transform.position.z));
                if (dist < min_distance || min_distance == -1)
                {
                    min_distance = dist;
                    res = Squad;
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Team 1 goes to MySquads and every other team value to EnemySquads; both also go into
    /// AllSquads. Randomize runs once the squad is registered.
    /// </summary>
    public void AddSquad(Squad squad)
    {
        if (squad.Team == 1)
        {
            MySquads.Add(squad);
            AllSquads.Add(squad);

            squad.Randomize();
        }
        else
        {
            EnemySquads.Add(squad);
            AllSquads.Add(squad);

            squad.Randomize();
        }
    }

    /// <summary>
    /// Spawns the map's preset enemies in two passes. The first spawns points with no delay and no
    /// PrevID as team 2 and queues delayed points with ArmyController. The second attaches each
    /// point with a PrevID to the spawned enemy squad whose UniqueID matches, so it must run after
    /// the first. A point with no delay and a PrevID is handled only by the second pass.
    /// </summary>
    public void CreateTestArmy()
    {
        List<GenerationPoint> AllGenerationPoints = new List<GenerationPoint>();
        AllGenerationPoints = BattleMap.Instance.GenerationPoints;

        foreach (var SquadGenPoint in AllGenerationPoints)
        {
            // With Target equal to Vector3.zero, each squad moves 5 units from its point toward
            // the player zone.
            if (SquadGenPoint.SquadInfo.Delay == 0 && SquadGenPoint.SquadInfo.PrevID == 0)
            {
                ArmyInfo info = SquadGenPoint.SquadInfo;
                CreateSquadInit(SquadGenPoint.transform.position, 2, SquadGenPoint.SquadInfo, Vector3.zero, false);
            }
            else if (SquadGenPoint.SquadInfo.Delay > 0)
            {
                // The world position is stored so the delayed spawn can happen later without the
                // generation point.
                ArmyInfo info = SquadGenPoint.SquadInfo;
                info.pos = SquadGenPoint.transform.position;
                ArmyController.Instance.AddDelayedSquad(info);
                continue;
            }
        }

        // Only squads already in EnemySquads can receive subscribers here; triggers for squads
        // spawned later go through CheckSquadTriggers.
        foreach (var SquadGenPoint in AllGenerationPoints)
        {
            if (SquadGenPoint.SquadInfo.PrevID > 0)
            {
                ArmyInfo info = SquadGenPoint.SquadInfo;
                info.pos = SquadGenPoint.transform.position;
                foreach (var squad in EnemySquads)
                {
                    // Every spawned squad with a matching UniqueID receives the subscriber, so
                    // duplicate IDs all receive it.
                    if (squad.UniqueID == info.PrevID)
                    {
                        squad.AddTriggerSubscriber(info);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used for a squad spawned after the initial setup. It attaches every generation point whose
    /// PrevID equals the squad's UniqueID, recording each point's world position first.
    /// </summary>
    public void CheckSquadTriggers(Squad sq)
    {
        foreach (var SquadGenPoint in BattleMap.Instance.GenerationPoints)
        {
            if (SquadGenPoint.SquadInfo.PrevID > 0)
            {
                ArmyInfo info = SquadGenPoint.SquadInfo;
                info.pos = SquadGenPoint.transform.position;

                if (sq.UniqueID == info.PrevID)
                {
                    sq.AddTriggerSubscriber(info);
                }
            }
        }
    }

    /// <summary>
    /// Builds a squad at generation and registers it with its team. When Target is Vector3.zero,
    /// the destination is 5 units from generation: toward the enemy base for team 1, toward the
    /// player zone for any other team. For example, generation (10, 0, 0) with the base at (10, 0,
    /// 20) gives (10, 0, 5). info.TypeID must be in the balance table, because CreateSquad returns
    /// null otherwise and the result is used straight away.
    /// </summary>
    public Squad CreateSquadInit(Vector3 generation, int team, ArmyInfo info, Vector3 Target, bool isReinforcement)
    {
        Vector3 point = generation;
        LogController.Log("CreateSquadInit Target: " + Target, LogController.LogType.Info);

        if (team == 1)
        {
            // The vector is flattened before normalizing, so a height difference does not shorten
            // the 5-unit step.
            if(Target == Vector3.zero)
            { 
                Vector3 basePos = BattleMap.Instance.GetEnemyBasePosition();
                Vector3 vec2 = new Vector3(basePos.x - generation.x, 0, basePos.z - generation.z);
                vec2 = vec2.normalized * 5;
                point.x = generation.x + vec2.x;
                point.y = 0;
                point.z = generation.z + vec2.z;
            }
        }
        else
        {
            if(Target == Vector3.zero)
            { 
                Vector3 vec2 = new Vector3(PlayerZone.Instance.ZoneRect.transform.position.x - generation.x, 0, PlayerZone.Instance.ZoneRect.transform.position.z - generation.z);
                vec2 = vec2.normalized * 5;
                point.x = generation.x + vec2.x;
                point.y = 0;
                point.z = generation.z + vec2.z;
            }
        }

        // A non-zero Target overrides the computed destination for both teams.
        if(Target != Vector3.zero)
        {
            point = Target;
        }

        // The squad is created at generation itself; only its destination uses the computed point.
        var Squad = CreateSquad(generation, point, team, info, false, isReinforcement);
        Squad.InitialPos = generation;
        AddSquad(Squad);

        return Squad;
    }

    /// <summary>
    /// Returns null when no example exists for anim_code.
    /// </summary>
    public AnimCharacter GetExampleCharacter(string anim_code)
    {
        if (AnimationExamples.ContainsKey(anim_code))
        {
            return AnimationExamples[anim_code];
        }

        return null;
    }

    /// <summary>
    /// Vector3.zero means not yet computed, so a base that really lies at the origin is recomputed
    /// on every call.
    /// </summary>
    private GameObject EnemyBaseTransformObj;
    private Vector3 EnemyBasePoint;

    /// <summary>
    /// Outside PvP and ClanWar this is the average position of the enemy squads, computed once and
    /// then cached. One squad returns its position without caching; no squads returns zero. For
    /// example, squads at (0, 0, 10) and (10, 0, 20) give (5, 0, 15). In PvP and ClanWar the map's
    /// PvP base replaces the result on every call.
    /// </summary>
    public Vector3 GetEnemyBasePoint()
    {
        if (EnemyBasePoint == Vector3.zero)
        {
            // This early return skips the cache, so the base keeps following a lone squad.
            if (EnemySquads.Count == 1)
            {
                return EnemySquads[0].transform.position;
            }
            else if (EnemySquads.Count == 0)
            {
                return Vector3.zero;
            }

            // Null entries add nothing to the sum.
            Vector3 center = Vector3.zero;
            foreach (Squad Squad in EnemySquads)
            {
                if (Squad != null)
                {
                    center += Squad.transform.position;
                }
            }

            // The divisor is the full count, null entries included.
            center /= (float)EnemySquads.Count;
            EnemyBasePoint = center;
        }

        // The PvP base is written into the cache as well, so it also wins on later calls.
        if (MainController.CurrentBattleType == BattleType.PVP || MainController.CurrentBattleType == BattleType.ClanWar)
            EnemyBasePoint = BattleMap.Instance.GetPvPEnemyBase();

        return EnemyBasePoint;
    }

    /// <summary>
    /// Instantiates a squad and all its soldiers but does not add it to any squad list; callers do
    /// that. The category comes from TypeID and the stats come from level data plus research
    /// bonuses. Soldiers are laid out in rows of six, turned by info.Rotation and all facing the
    /// target. It returns null when the balance table has no entry for the type. Afterwards the
    /// squad object is pushed 3 units toward its target.
    /// </summary>
    public Squad CreateSquad(Vector3 SpawnPoint, Vector3 target, int TeamID, ArmyInfo info, bool active, bool isReinforcement)
    {
        // In the editor the target is replaced by a point 10 units ahead of the spawn, in the
        // direction given by the player zone's rotation.
        if (MainController.Instance.MapMode == MainController.MapModes.Editor)
        {
            target = SpawnPoint + EditDefenceController.Instance.ForwardDir;

            Quaternion rotation = Quaternion.AngleAxis(PlayerZone.Instance.RotationZ, Vector3.up);

            var dir = rotation * Vector3.forward;
            
            target = SpawnPoint + dir * 10.0f;
            
        }

        Vector3 forwardOffset = Vector3.left;
        Quaternion rotation2 = Quaternion.AngleAxis(info.Rotation, Vector3.up);

        Vector3 dirOffset = rotation2 * forwardOffset;

        Vector3 TruePos;

        // Called through Instance and evaluated for both teams; it can fill the enemy-base cache
        // as a side effect.
        Vector3 BasePoint = Instance.GetEnemyBasePoint();

        if (TeamID == 1)
        {
            if(MainController.Instance.MapMode == MainController.MapModes.Editor)
            {
                BasePoint = target;
            }

            TruePos = BasePoint - PlayerZone.Instance.ZoneRect.transform.position;
        }
        else
        {
            TruePos = PlayerZone.Instance.ZoneRect.transform.position - BasePoint;
        }

        // After normalizing, only the direction remains, not the distance.
        TruePos = TruePos.normalized;

        Vector3 current = new Vector3(0, 0, 0);

        Vector3 init_rotation = new Vector3(0, info.Rotation, 0);

        // Soldiers per row.
        int MaxInStr = 6;


        int stepCount = 2;

        int id = info.TypeID;

        int target_type = 1;

        // TypeID ranges 1 to 8, 9 to 16, 17 to 24 and 25 to 29 give categories 1 to 4; any other
        // ID stays in category 1. The category selects the prefab list entry and the research
        // branch.
        if (id > 0 && id < 9)
        {
            target_type = 1;
        }
        else if (id > 8 && id < 17)
        {
            target_type = 2;
        }
        else if (id > 16 && id < 25)
        {
            target_type = 3;
        }
        else if (id > 24 && id < 30)
        {
            target_type = 4;
        }

        int count = 0;

        // The squad object exists from this point on, including when the balance lookup below
        // fails.
        GameObject SquadSpawnObj = Instantiate(SquadPrefab, SpawnPoint, Quaternion.identity) as GameObject;
        Squad Squad = SquadSpawnObj.GetComponent<Squad>();

        SquadSpawnObj.transform.position = SpawnPoint;
        Squad.Team = TeamID;
        Squad.ID = info.TypeID;
        Squad.Type = target_type;

        // In PvP and ClanWar the reward comes from the reward calculations instead of from info.
        if(MainController.CurrentBattleType != BattleType.PVP && MainController.CurrentBattleType != BattleType.ClanWar)
        {
            Squad.Reward = info.Reward;
        }
        

        Squad.UniqueID = info.UniqueID;
        UnitInfo InfoType = null;
        if (BalanceController.Instance != null)
        {
            InfoType = BalanceController.Instance.GetUnitInfo(Squad.ID);
        }

        // Nothing below runs, and no soldiers are created.
        if (InfoType == null)
        {
            return null;
        }


        int CurrentLv = info.Level;

        // Level 0 is read as level 1 when the level data is fetched.
        if (CurrentLv == 0)
        {
            CurrentLv = 1;
        }


        float CurrentAsrmorPercent = 0.05f * (CurrentLv - 1);

        SquadSpawnObj.transform.SetParent(ArmyRoot.transform);


        // Soldier offset: outside the editor, the unit vector from the placement image's first
        // child toward the squad; in the editor, from a point to one side of the spawn. Category 4
        // soldiers do not get it.
        Vector3 forwardT = Vector3.zero;
        
        if(MainController.Instance.MapMode == MainController.MapModes.Editor)
        {
            forwardT = Vector3.Cross(EditDefenceController.Instance.ForwardDir, Vector3.up);
            forwardT = SquadSpawnObj.transform.position + forwardT;
        }
        else
        {
            forwardT = BattleInterface.Instance.PlacementImage.transform.GetChild(0).transform.position;
        }
        
        forwardT = SquadSpawnObj.transform.position - forwardT;


        forwardT = forwardT.normalized;
        Vector3 randomShitForSquad = new Vector3(SquadSpawnObj.transform.position.x, 0, SquadSpawnObj.transform.position.z);

        // Flat unit direction from the spawn toward the target, given to every hero as its initial
        // facing.
        Vector3 dirVect = new Vector3(target.x - SpawnPoint.x, 0, target.z - SpawnPoint.z);
        dirVect.Normalize();

        current = randomShitForSquad;

        // The level values below are added on top of the unit's base values.
        UnitInfo.UnitLevelInfo LevelInfo = InfoType.GetUnitLevel(CurrentLv);

        
        float HealthCalc = LevelInfo.health;
        float DamageMeleeCalc = LevelInfo.damage_melee;
        float DamageRangeCalc = LevelInfo.damage_range;
        float ArmorMeleeCalc = LevelInfo.armor_melee;
        float ArmorRangeCalc = LevelInfo.armor_range;
        float HealthResearchBonusPercent = 0;
        float DamageMeleeResearchBonusPercent = 0;
        float DamageRangeResearchBonusPercent = 0;
        float ArmorMeleeResearchBonusPercent = 0;
        float ArmorRangeResearchBonusPercent = 0;
        float AmmoResearchBonusPercent = 0;
        float RangeAttackChanceResearchBonusPercent = 0;
        float ReloadResearchBonusPercent = 0;
        float WindLoadResearchBonusPercent = 0;
        float SpeedResearchBonusPercent = 0;
        float StrokeResearchBonusPercent = 0;

        // Research effects act as multipliers of 1 + effect, except reload. For example, base
        // health 100 plus level health 20 with an effect of 0.1 gives (100 + 20) × 1.1 = 132.
        WarScienceBranch Branch = BalanceController.Instance.GetWarBranch(target_type);
        HealthResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(1);
        DamageMeleeResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(2);
        DamageRangeResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(3);
        ArmorMeleeResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(4);
        ArmorRangeResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(5);
        AmmoResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(8);
        // Reload keeps the raw effect because it is subtracted: a recharge time of 1000 with an
        // effect of 0.2 gives 1000 - 200 = 800.
        ReloadResearchBonusPercent = Branch.GetTotalUpgradeEffect(9);
        RangeAttackChanceResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(10);
        SpeedResearchBonusPercent = 1 + Branch.GetTotalUpgradeEffect(11);


        Squad.UnitID = InfoType.ID;
        Squad.ActiveFlag = active;
        Squad.TargetPoint = target;
        Squad.SquadInfo = info;

        Squad.MaxUnitCount = InfoType.squad_units_count;

        Squad.Speed = (InfoType.moving_speed / 1000f);


        // Same formula as each hero's HP.
        Squad.UnitHP = Mathf.RoundToInt(((InfoType.health + HealthCalc) * HealthResearchBonusPercent));


        // MaxUnitCount comes from the balance table's squad size.
        for (int i = 0; i < Squad.MaxUnitCount; i++)
        {
            bool GenerateIndependet = false;
            // Decided separately for each soldier, so one squad can mix independent and
            // non-independent soldiers.
            if (UnityEngine.Random.value < IndependentFactor || target_type == 4)
            {
                GenerateIndependet = true;
            }



            count++;

            Vector3 pos = current;

            float Angle = init_rotation.y;

            // A random shift of up to ±0.05 on z breaks up perfectly straight rows.
            pos.z += UnityEngine.Random.Range(-0.05f, 0.05f);
            
            // The offset from the squad centre is rotated by info.Rotation and then subtracted, so
            // the rows are mirrored. For example, with Rotation 0 the second soldier sits 0.4 to
            // the -x side of the centre.
            Vector3 deltaCenter = new Vector3(pos.x - randomShitForSquad.x, 0, pos.z - randomShitForSquad.z);
            Quaternion rotation4 = Quaternion.AngleAxis(Angle, new Vector3(0, 1, 0));
            deltaCenter = rotation4 * deltaCenter;
            pos.x = randomShitForSquad.x - deltaCenter.x;
            pos.z = randomShitForSquad.z - deltaCenter.z;

            // Category 4 soldiers stay at the rotated formation position.
            if (target_type != 4)
            {
                pos.x = pos.x + forwardT.x;
                pos.z = pos.z + forwardT.z;
            }
            // Every soldier gets the same projection, taken from the squad centre toward the
            // target.
            int shit = DefineProjection(target, randomShitForSquad);

            GameObject soldierObj = null;
            AnimCharacter charac = null;
            AnimCollection collection = null;
            // An independent soldier plays its own animations, starting in the shared projection.
            if (GenerateIndependet)
            {
                GameObject prefab = CompleteSoldierList[target_type - 1];
                soldierObj = Instantiate(prefab, pos, prefab.transform.rotation) as GameObject;
                HeroAI hero = soldierObj.GetComponent<HeroAI>();
                AnimCollection col = soldierObj.GetComponent<AnimCollection>();
                collection = col;
                hero.InitializeAnimation(shit);
                charac = hero.Character;
                soldierObj.transform.localScale = prefab.transform.localScale;

                // Every animation entry in the soldier's collection is tagged with the squad's
                // TypeID.
                for (int j = 0; j < collection.AnimationList.Length; j++)
                {
                    int actual_id = 0;

                    if (id > 0 && id < 9)
                    {
                        actual_id = 1;
                    }
                    else if (id > 12 && id < 17)
                    {
                        actual_id = 9;
                    }
                    else if (id > 16 && id < 25)
                    {
                        actual_id = 17;
                    }
                    else if (id > 24)
                    {
                        actual_id = 25;
                    }

                    if (actual_id == 0)
                        actual_id = id;

                    string code = actual_id + "_" + (j + 1);
                    collection.AnimationList[j].UnitID = id;
                }

            }
            else
            {
                // A non-independent soldier has its AnimCharacter on a child object and follows
                // shared examples.
                GameObject prefab = FastSoldierList[target_type - 1];
                soldierObj = Instantiate(prefab, pos, prefab.transform.rotation) as GameObject;
                charac = soldierObj.GetComponentInChildren<AnimCharacter>();

                charac.UnitID = id;
                soldierObj.transform.localScale = prefab.transform.localScale;
            }

            soldierObj.transform.SetParent(ArmyRoot.transform);

            charac.IsExample = false;

            HeroAI HeroComp = soldierObj.GetComponent<HeroAI>();


            HeroComp.UnitID = id;

            HeroComp.MySquad = Squad;
            HeroComp.SquadInitPos = new Vector3(pos.x - SquadSpawnObj.transform.position.x, 0, pos.z - SquadSpawnObj.transform.position.z);
            HeroComp.Independent = GenerateIndependet;

            HeroComp.TeamID = TeamID;

            // Each hero's stats come from base plus level values, multiplied by the research bonus
            // and rounded to the nearest integer.
            HeroComp.HP = Mathf.RoundToInt(((InfoType.health + HealthCalc) * HealthResearchBonusPercent));

            HeroComp.Ammo = Mathf.RoundToInt((InfoType.ammunition * AmmoResearchBonusPercent));
            HeroComp.DamageMelee = Mathf.RoundToInt(((InfoType.damage_melee + DamageMeleeCalc) * DamageMeleeResearchBonusPercent));
            HeroComp.DamageRanged = Mathf.RoundToInt(((InfoType.damage_range + DamageRangeCalc) * DamageRangeResearchBonusPercent));
            HeroComp.ArmorMelee = Mathf.RoundToInt(((InfoType.armor_melee + ArmorMeleeCalc) * ArmorMeleeResearchBonusPercent));
            HeroComp.ArmorRanged = Mathf.RoundToInt(((InfoType.armor_range + ArmorRangeCalc) * ArmorRangeResearchBonusPercent));

            HeroComp.Speed = (InfoType.moving_speed / 1000f) * SpeedResearchBonusPercent;
            HeroComp.HitChance = InfoType.range_attack_chance;
            // Mathf.RoundToInt rounds exact halves to the even neighbour, for example 802.5 to
            // 802.
            HeroComp.ReloadTime = Mathf.RoundToInt(InfoType.recharge_time - (InfoType.recharge_time * ReloadResearchBonusPercent));

            HeroComp.FireDistance = InfoType.attack_range;
            // A unit with no attack range gets a melee reach of 1.5.
            if (HeroComp.FireDistance == 0)
                HeroComp.FireDistance = 1.5f;

            HeroComp.SetInitDirection(dirVect);

            // AddHero and UnitList both hold the hero; AnimationFinished relies on UnitList.
            Squad.AddHero(HeroComp);
            
            UnitList.Add(HeroComp);

            // TypeID 3 is spaced 0.45 apart instead of 0.4.
            current.x += 0.4f;
            if (info.TypeID == 3)
            {
                current.x += 0.05f;
            }

            // After six soldiers the next row starts again at the centre's x.
            if (count >= MaxInStr)
            {
                count = 0;
                current.x = randomShitForSquad.x;
                int StepModifyC = -1;
                // Rows stack away from the target: toward -z when the target lies ahead in +z,
                // toward +z when it lies behind, and toward -z when the z values are equal.
                if (target.z > randomShitForSquad.z)
                {
                    StepModifyC = -1;
                }
                else if (target.z < randomShitForSquad.z)
                {
                    StepModifyC = 1;
                }

                current.z += 0.3f * StepModifyC;
            }

            Squad.UnitCount++;

            // The placement sound plays once per soldier, only while a squad is selected in the
            // interface.
            if (BattleInterface.Instance.SquadSelected != 0)
            {
                UISound.PlaySoundData(placeSquad);
            }
        }

        // The soldiers are not moved with the squad object; only the squad's own transform shifts
        // 3 units toward the target.
        Vector3 moveVector = target - Squad.transform.position;
        moveVector = moveVector.normalized;
        Squad.transform.position += moveVector * 3;

        BattleInterface.Instance.AddToTotalUnitCounter(Squad.Team, Squad.MaxUnitCount);
        // Only reinforcements get a visible marker at their destination.
        if (isReinforcement)
        {
            // A 90-degree rotation about x lays the marker flat on the ground.
            GameObject Img = Instantiate(SquadMovePoint, target, Quaternion.Euler(new Vector3(90, 0, 0)));
            Img.SetActive(true);

            Squad.IsReinforcementSquad = true;
            Squad.SetTargetPointImage(Img);
        }
        
        return Squad;
    }

    /// <summary>
    /// Flattens the vector from pos to target onto the ground plane and classifies it into one of
    /// eight projections.
    /// </summary>
    public static int DefineProjection(Vector3 target, Vector3 pos)
    {
        Vector3 forward = new Vector3(target.x - pos.x, 0, target.z - pos.z);
        forward = forward.normalized;
        return DefineProjection(forward);
    }


    /// <summary>
    /// Returns a heading in degrees measured clockwise from +z, from 0 up to 360. For example, (1,
    /// 0, 0) gives 90, (0, 0, -1) gives 180 and (-1, 0, 0) gives 180 + 90 = 270.
    /// </summary>
    public static float DefineAngle(Vector3 direction)
    {

        float angle = 0;

        // Vector2.Angle is never more than 180, so headings toward -x are measured from -z and
        // offset by 180 to cover the other half.
        if (direction.x >= 0)
        {
            angle = Vector2.Angle(new Vector2(0, 1), new Vector2(direction.x, direction.z));
        }
        else
        {
            angle = 180 + Vector2.Angle(new Vector2(0, -1), new Vector2(direction.x, direction.z));
        }

        return angle;
    }

    /// <summary>
    /// Centre heading of a projection: 1 gives 0, 3 gives 90 and 8 gives 315.
    /// </summary>
    public static float DefineAngle(int Projection)
    {
        float angle = 0;
        angle = (Projection - 1) * 45;

        return angle;
    }

    /// <summary>
    /// Computes the heading as DefineAngle does and returns the 45-degree sector it falls in,
    /// numbered 1 to 8 clockwise from +z. For example, (1, 0, 1) is 45 degrees, which falls in 22.5
    /// to 67.5 and gives projection 2. (-1, 0, 0) is 270, which falls in 247.5 to 292.5 and gives
    /// projection 7.
    /// </summary>
    public static int DefineProjection(Vector3 direction)
    {
        float angle = 0;
        int ReturnValue = 1;
        
        if (direction.x >= 0)
        {
            angle = Vector2.Angle(new Vector2(0, 1), new Vector2(direction.x, direction.z));
        }
        else
        {
            angle = 180 + Vector2.Angle(new Vector2(0, -1), new Vector2(direction.x, direction.z));
        }

        // This first test can never hold, because its lower bound of 337.5 exceeds its upper bound
        // of 22.5. Headings within 22.5 degrees of 0 or 360 match nothing and keep the default of
        // 1.
        if (angle >= proj_angle_8 + half_zone && angle < proj_angle_1 + half_zone)
        {
            ReturnValue = 1;
        }
        else if (angle >= proj_angle_1 + half_zone && angle < proj_angle_2 + half_zone)
        {
            ReturnValue = 2;
        }
        else if (angle >= proj_angle_2 + half_zone && angle < proj_angle_3 + half_zone)
        {
            ReturnValue = 3;
        }
        else if (angle >= proj_angle_3 + half_zone && angle < proj_angle_4 + half_zone)
        {
            ReturnValue = 4;
        }
        else if (angle >= proj_angle_4 + half_zone && angle < proj_angle_5 + half_zone)
        {
            ReturnValue = 5;
        }
        else if (angle >= proj_angle_5 + half_zone && angle < proj_angle_6 + half_zone)
        {
            ReturnValue = 6;
        }
        else if (angle >= proj_angle_6 + half_zone && angle < proj_angle_7 + half_zone)
        {
            ReturnValue = 7;
        }
        else if (angle >= proj_angle_7 + half_zone && angle < proj_angle_8 + half_zone)
        {
            ReturnValue = 8;
        }

        return ReturnValue;
    }

    /// <summary>
    /// Example characters are ignored. A non-independent character is assigned the new animation
    /// and set to follow the shared example registered under newAnimationCode. An independent one
    /// plays the animation itself, with AnimationFinishedIndep bound to its completion event.
    /// </summary>
    public void ChangeAnimation(AnimCharacter character, string newAnimationCode, string newAnimationName, bool independent)
    {
        if (!character.IsExample)
        {
            if (!independent)
            {
                character.SetControlled(true);
                character.AssignAnimName(newAnimationName, newAnimationCode);
                AddOrFollow(character, newAnimationCode);
            }
            else
            {
                // Removing the handler before adding it keeps exactly one subscription, however
                // often the animation changes.
                character.Anim.state.Complete -= character.AnimationFinishedIndep;
                character.SetControlled(false);
                character.AssignAnimName(newAnimationName, newAnimationCode);
                character.Anim.state.Complete += character.AnimationFinishedIndep;
            }
        }
        
    }

    /// <summary>
    /// Links character to the example registered under anim_code. An unknown code leaves the
    /// character's reference unchanged.
    /// </summary>
    public void AddOrFollow(AnimCharacter character, string anim_code)
    {
        if (AnimationExamples.ContainsKey(anim_code))
        {
            AnimCharacter c = AnimationExamples[anim_code];
            character.SetReferenceExample(c);
            character.SetControlled(true);
        }
    }

    /// <summary>
    /// Passes an example's completion to every live, active unit whose character currently uses
    /// Code. The cost grows with the number of units spawned in the battle.
    /// </summary>
    public void AnimationFinished(string Code)
    {
        foreach (var unit in UnitList)
        {
            if (unit != null)
            {
                // The != null check on a UnityEngine.Object is also false for destroyed objects,
                // so dead units are skipped.
                if (unit.Character.GetCode() == Code)
                {
                    if (unit.gameObject.activeInHierarchy)
                    {
                        unit.Character.ReferenceAnimFinished();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides the battle from whether each side has any squad with AliveCount above 0. Player
    /// alive with no enemy alive is a win, unless SpawnInActon holds it back. Player with nobody
    /// alive is a loss, even when the enemy is also gone. Statistics are gathered first, and
    /// MainController is told only when Player.Instance exists.
    /// </summary>
    public void CheckFightFinish()
    {
        if (!FightFinished)
        {
            bool EnemyCountBool = false;
            bool MyCountBool = false;

            int TempEnemyCount = 0;
            int TempMyCount = 0;

            // The scan stops at the first living squad, so these counters never go above 1.
            foreach (var Squad in EnemySquads)
            {
                if (Squad.AliveCount > 0)
                {
                    EnemyCountBool = true;
                    TempEnemyCount++;
                    break;
                }
            }

            foreach (var Squad in MySquads)
            {
                if (Squad.AliveCount > 0)
                {
                    MyCountBool = true;
                    TempMyCount++;
                    break;
                }
            }
            

            // Both sides alive means the battle goes on, and nothing changes.
            if (MyCountBool)
            {
                if (!EnemyCountBool)
                {
                    
                    // A pending spawn trigger can still bring in enemies, so the win waits for a
                    // later poll.
                    if (!SpawnInActon)
                    {
                        LogController.Log("Win", LogController.LogType.Info);
                        FightFinished = true;

                        GatherStatistics();

                        if (Player.Instance != null)
                        {
                            MainController.Instance.FinishBattle(1);
                            MainController.Instance.ToMainScene();
                        }
                    }
                    else
                    {
                        Debug.Log("Spawn trigger is coming");
                    }

                }
            }
            else
            {
                // FightFinished is set even without a Player, which stops every later poll.
                LogController.Log("Loose", LogController.LogType.Info);
                FightFinished = true;

                GatherStatistics();

                if (Player.Instance != null)
                {
                    MainController.Instance.FinishBattle(0);
                    MainController.Instance.ToMainScene();
                }
            }
        }
    }

    /// <summary>
    /// Records damage dealt and survivors for every non-null squad of both teams, tagged 1 for the
    /// player and 2 for the enemy.
    /// </summary>
    public void GatherStatistics()
    {
        foreach (var Squad in MySquads)
        {
            if (Squad != null)
            {
                BattleDataController.Instance.AddToSquadData(Squad.UnitID, 1, Squad.TotalDamageDealt, Squad.AliveCount);
            }

        }

        foreach (var Squad in EnemySquads)
        {
            if (Squad != null)
            {
                BattleDataController.Instance.AddToSquadData(Squad.UnitID, 2, Squad.TotalDamageDealt, Squad.AliveCount);
            }
        }
    }

    /// <summary>
    /// TeamId 1 asks whether any enemy squad has living soldiers, TeamId 2 whether any player squad
    /// does. Any other value returns false.
    /// </summary>
    public bool CheckIfEnemyExists(int TeamId)
    {
        if (TeamId == 1)
        {
            foreach (var squad in EnemySquads)
            {
                if (squad.AliveCount > 0)
                {
                    return true;
                }
            }
        }

        if (TeamId == 2)
        {
            foreach (var squad in MySquads)
            {
                if (squad.AliveCount > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the living squad nearest to pos, measured to the squad's transform in 3D and
    /// strictly inside Range. TeamId 1 searches enemy squads and TeamId 2 the player's; any other
    /// value returns null. Only the TeamId 1 side honours specificSquad.
    /// </summary>
    public Squad LookForTargetSquad(Vector3 pos, int TeamId, float Range, Squad specificSquad = null)
    {
        Squad res = null;

        if (TeamId == 1)
        {
            float minDist = Range;

            foreach (var sq in Instance.EnemySquads)
            {
                if (sq != null)
                {
                    // With specificSquad set, every other squad is skipped, so the result is that
                    // squad or null.
                    if (specificSquad != null && specificSquad != sq)
                        continue;
                    float dist = Vector3.Distance(pos, sq.transform.position);
                    if (dist < minDist && sq.AliveCount > 0)
                    {
                        minDist = dist;
                        res = sq;
                    }
                }
            }
        }
        else if (TeamId == 2)
        {
            float minDist = Range;

            foreach (var sq in Instance.MySquads)
            {
                if (sq != null)
                {
                    float dist = Vector3.Distance(pos, sq.transform.position);
                    if (dist < minDist && sq.AliveCount > 0)
                    {
                        minDist = dist;
                        res = sq;
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Collects every hero not dead within Range of pos, inclusive. EnemyID 1 searches the player's
    /// squads and any other value the enemy's. Every HeroList entry must be non-null, since IsDead
    /// is read directly.
    /// </summary>
    public List<HeroAI> GetEnemiesWithInRange(Vector3 pos, float Range, int EnemyID)
    {
        List<HeroAI> Heroes = new List<HeroAI>();

        if (EnemyID == 1)
        {
            foreach (var Squad in MySquads)
            {
                foreach (var Hero in Squad.HeroList)
                {
                    if (!Hero.IsDead)
                    {
                        if (Vector3.Distance(pos, Hero.transform.position) <= Range)
                        {
                            Heroes.Add(Hero);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (var Squad in EnemySquads)
            {
                foreach (var Hero in Squad.HeroList)
                {
                    if (!Hero.IsDead)
                    {
                        if (Vector3.Distance(pos, Hero.transform.position) <= Range)
                        {
                            Heroes.Add(Hero);
                        }
                    }
                }
            }
        }

        return Heroes;
    }

    /// <summary>
    /// Like GetEnemiesWithInRange, but each hero is keyed by its distance. The dictionary is not
    /// ordered by that key.
    /// </summary>
    public Dictionary<float, HeroAI> GetEnemiesWithDistance(Vector3 pos, float Range, int EnemyID)
    {
        Dictionary<float, HeroAI> Heroes = new Dictionary<float, HeroAI>();

        float Distance = 0;

        if (EnemyID == 1)
        {
            foreach (var Squad in MySquads)
            {
                foreach (var Hero in Squad.HeroList)
                {
                    if (!Hero.IsDead)
                    {
                        Distance = Vector3.Distance(pos, Hero.transform.position);
                        if (Distance <= Range)
                        {
                            // Two heroes at exactly the same distance make Add throw.
                            Heroes.Add(Distance, Hero);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (var Squad in EnemySquads)
            {
                foreach (var Hero in Squad.HeroList)
                {
                    if (!Hero.IsDead)
                    {
                        Distance = Vector3.Distance(pos, Hero.transform.position);
                        if (Distance <= Range)
                        {
                            Heroes.Add(Distance, Hero);
                        }
                    }
                }
            }
        }

        return Heroes;
    }

    /// <summary>
    /// Sums HP above zero for one team (1 for the player, any other value for the enemy) and stores
    /// each squad's sum in CurrentSquadHP as it goes.
    /// </summary>
    public int GetTeamHP(int Team)
    {
        float HealthSum = 0;

        if (Team == 1)
        {
            foreach (var Squad in MySquads)
            {
                float SquadHp = 0;
                foreach (var Hero in Squad.HeroList)
                {
                    if (Hero.HP > 0)
                    {
                        SquadHp += Hero.HP;
                    }
                }

                Squad.CurrentSquadHP = SquadHp;
                HealthSum += SquadHp;
            }
        }
        else
        {
            foreach (var Squad in EnemySquads)
            {
                float SquadHp = 0;
                foreach (var Hero in Squad.HeroList)
                {
                    if (Hero.HP > 0)
                    {
                        SquadHp += Hero.HP;
                    }
                }

                Squad.CurrentSquadHP = SquadHp;
                HealthSum += SquadHp;
            }
        }

        // The float total is truncated toward zero.
        return (int)HealthSum;
    }

    /// <summary>
    /// Takes effect only if called before StartBattle, which is when the check is scheduled.
    /// </summary>
    public void DontEndTheGame()
    {
        endGame = false;
    }

    /// <summary>
    /// Destroys the player's hero, banner and squad objects. The lists still hold the destroyed
    /// references until ResetArmyList replaces them.
    /// </summary>
    public void DestroyMyHeroObjects()
    {
        foreach (var Squad in MySquads)
        {
            foreach (var Hero in Squad.HeroList)
            {
                if (Hero != null)
                {
                    Destroy(Hero.gameObject);
                }
            }
            Destroy(Squad.Banner.gameObject);
            Destroy(Squad.gameObject);
        }
    }

    /// <summary>
    /// Same as DestroyMyHeroObjects, for both teams.
    /// </summary>
    public void DestroyAllHeroObjects()
    {
        foreach (var Squad in MySquads)
        {
            foreach (var Hero in Squad.HeroList)
            {
                if (Hero != null)
                {
                    Destroy(Hero.gameObject);
                }
            }
            Destroy(Squad.Banner.gameObject);
            Destroy(Squad.gameObject);
        }

        foreach (var Squad in EnemySquads)
        {
            foreach (var Hero in Squad.HeroList)
            {
                if (Hero != null)
                {
                    Destroy(Hero.gameObject);
                }
            }
            Destroy(Squad.Banner.gameObject);
            Destroy(Squad.gameObject);
        }
    }

    /// <summary>
    /// Assigns state 0 to every grid cell through the loop variable.
    /// </summary>
    public void ResetCheckGrid()
    {
        Cell c;
        foreach (var cell in CheckGrid)
        {
            c = cell;
            c.state = 0;
        }
    }

    /// <summary>
    /// Swaps in new empty lists. Any code still holding the old lists keeps seeing the old squads.
    /// </summary>
    public void ResetArmyList()
    {
        MySquads = new List<Squad>();
        EnemySquads = new List<Squad>();
        AllSquads = new List<Squad>();
    }

    /// <summary>
    /// Places a squad's placement rectangle flat on the ground (90 degrees about x), turned to
    /// match the player zone.
    /// </summary>
    public GameObject PlaceSquadCollisionZones(Vector3 pos, Squad sq)
    {
        // RotationZ is applied around the vertical axis here, as in CreateSquad and SaveArmy.
        Quaternion rotation = Quaternion.Euler(new Vector3(90.0f, PlayerZone.Instance.RotationZ, 0));
        var g = Instantiate(BattleInterface.Instance.SquadRectPrefab, pos, rotation);
        SquadRectComponent comp = g.GetComponent<SquadRectComponent>();
        comp.SquadReference = sq;
        g.transform.SetParent(ArmyRoot.transform);

        return g;
    }

    /// <summary>
    /// Builds the tournament defence army and sends it to the server. Placed squads are stored
    /// relative to the player zone, with the zone's rotation undone. Reinforcement slots holding a
    /// unit are stored with their order and the zone's own world position.
    /// </summary>
    public void SaveArmy()
    {
        List<ArmyInfo> armyinfo = new List<ArmyInfo>();

        Vector3 forward = Vector3.forward;
        // The negative angle undoes the rotation applied when the zone was turned.
        Quaternion rotation = Quaternion.AngleAxis(-PlayerZone.Instance.RotationZ, Vector3.up);
        forward = rotation * Vector3.forward;

        foreach(var Squad in MySquads)
        {
            ArmyInfo info = new ArmyInfo();
            // InitialPos is the spawn point, not where the squad stands now.
            info.pos = Squad.InitialPos - PlayerZone.Instance.ZoneRect.transform.position;
            info.pos = rotation * info.pos;
            info.TypeID = Squad.ID;
            armyinfo.Add(info);
        }

        // Slots with UnitID 0 or below are empty and skipped.
        foreach(var s in DefenceReinforcementPanel.Instance.Slots)
        {
            if(s.UnitID > 0)
            {
                ArmyInfo info = new ArmyInfo();
                info.TypeID = s.UnitID;
                // Unlike placed squads, this is the absolute zone position.
                info.pos = PlayerZone.Instance.ZoneRect.transform.position;
                info.SpawnOrder = s.Order;

                armyinfo.Add(info);
            }
        }

        ServerController.Instance.SaveTournamentDefenceArmy(armyinfo);
    }

    /// <summary>
    /// Command-point budget used for placing squads.
    /// </summary>
    public int ArmyPoints = 100;
    public int SpellPointsLimit = 1000;

    public bool HasAmountOfPoints(int Points)
    {
        return ArmyPoints >= Points;
    }

    /// <summary>
    /// Spends points but never lets the budget go below zero. Spending during the tutorial advances
    /// it when the current step is one of the listed step IDs.
    /// </summary>
    public void SubstractArmyPoints(int Amount)
    {
        ArmyPoints -= Amount;
        // For example, 5 points minus 8 ends at 0, not -3.
        if (ArmyPoints < 0)
            ArmyPoints = 0;

        if (TutorialEngine.InProgress)
        {
            // Only these step IDs advance on spending.
            if (TutorialEngine.Instance.CurrentStepID == 130 || TutorialEngine.Instance.CurrentStepID == 140 || TutorialEngine.Instance.CurrentStepID == 160 || TutorialEngine.Instance.CurrentStepID == 2)
            {
                TutorialEngine.Instance.TryNextStep();
            }
        }
    }

    /// <summary>
    /// Spawns a hole at pos under ArmyRoot with a random heading.
    /// </summary>
    public void SpawnHoleRequest(Vector3 pos)
    {
        var Hole = Instantiate(HolePrefab, pos, Quaternion.identity);
        Hole.SetActive(true);
        Hole.transform.parent = ArmyRoot.transform;
        // The integer overload of Random.Range excludes its maximum, so the yaw is a whole number
        // from -10 to 19 degrees.
        Hole.transform.rotation = Quaternion.Euler(new Vector3(0.0f, UnityEngine.Random.Range(-10, 20), 0.0f));
    }

    public int GetArmyPoints()
    {
        return ArmyPoints;
    }

    /// <summary>
    /// Adds the points and refreshes the interface. If BattleInterface, TutorialEngine (during the
    /// tutorial) or ArmyController is missing, the method stops after logging, though the points
    /// are already added. On map "1_2", before the tutorial's reinforcement step has started, it
    /// moves the camera and starts that step.
    /// </summary>
    public void ApplyRewardPoints(int Amount)
    {
        ArmyPoints += Amount;

        // The points are added before this check, so an early return keeps them.
        if (LogController.CheckNullReport(BattleInterface.Instance, "BattleInterface.Instance == null"))
            return;

        BattleInterface.Instance.UpdateUI();

        if (TutorialEngine.InProgress)
        {
            if (LogController.CheckNullReport(TutorialEngine.Instance, "TutorialEngine.Instance == null"))
                return;

            if (TutorialEngine.Instance.CurrentStepID == 140)
            {
                TutorialEngine.Instance.TryNextStep();
            }
        }

        if (LogController.CheckNullReport(ArmyController.Instance, "ArmyController.Instance == null"))
            return;

        // The camera move and the reinforcement step run only once isReinforcmentStepStart is set
        // by that step.
        if (ArmyController.Instance.MapName != null && ArmyController.Instance.MapName == "1_2" && !TutorialEngine.Instance.isReinforcmentStepStart)
        {
            BattleInterface.Instance.MoveTransform(BattleInterface.Instance.BattleCamera.transform, new Vector3(0.2263f, 14, -11.049f), GoEaseType.SineInOut, 1f);
            TutorialEngine.Instance.ReinforcementStep();
        }
    }

    /// <summary>
    /// Replaces the budget instead of adding to it.
    /// </summary>
    public void ApplyCommandPoints(int Amount)
    {
        ArmyPoints = Amount;
        BattleInterface.Instance.UpdateUI();
    }

    /// <summary>
    /// Counts placed player squads, whether or not they have living soldiers.
    /// </summary>
    public bool HaveUnitsOnField()
    {
        return MySquads.Count > 0;
    }

    /// <summary>
    /// Same ID ranges as CreateSquad's categories, with two differences: any ID of 25 or more gives
    /// 4, and IDs of 0 or below give 0.
    /// </summary>
    public int GetUnitType(int ID)
    {
        int target_type = 0;
        if (ID > 0 && ID < 9)
        {
            target_type = 1;
        }
        else if (ID > 8 && ID < 17)
        {
            target_type = 2;
        }
        else if (ID > 16 && ID < 25)
        {
            target_type = 3;
        }
        else if (ID > 24)
        {
            target_type = 4;
        }
        return target_type;
    }

    /// <summary>
    /// Toggles the choice of a new target. On the first call it pauses, turns on target mode, plays
    /// the set-target banner animation on player squads and enables target triggers on every
    /// banner. On the next call it asks the interface to confirm and clears the target UI only if
    /// confirmed. Pause is not cleared here; ResumeTime does that.
    /// </summary>
    public void SetTargetMode()
    {
        if (!BattleStarted)
        {
            return;
        }

        // Target selection is unavailable during the tutorial and on map "1_2".
        if (TutorialEngine.InProgress || ArmyController.Instance.MapName == "1_2")
        {
            return;
        }

        // Pause tells the two halves of the toggle apart.
        if (!Pause)
        {
            UnitPanel.Instance.DeselectActiveSquad();
            Pause = true;
            BattleInterface.Instance.SetTargetMode = true;
            for (int i = 0; i < MySquads.Count; i++)
            {
                MySquads[i].Banner.animator.Play("Banner-SetTarget", 0, 0);
            }
            for (int i = 0; i < AllSquads.Count; i++)
            {
                Squad Squad = AllSquads[i];
                Squad.Banner.targetTrigger.SetActive(true);
                if (Squad.Team == 1)
                {
                    Squad.Banner.animator.Play("Banner-SetTarget", 0, 0);
                }
            }

            if (BattleInterface.Instance.SetTargetButtonIcon != null)
            {
                BattleInterface.Instance.SetTargetButtonIcon.color = Color.gray;
            }
        }
        else
        {
            // If not confirmed, the UI stays in target mode and a later call asks again.
            bool res = BattleInterface.Instance.ConfirmSetTarget();
            if (res)
            {
                MapMaterial.color = Color.white;
                BattleInterface.Instance.ConnectingLine.gameObject.SetActive(false);
                
                for (int i = 0; i < AllSquads.Count; i++)
                {
                    Squad Squad = AllSquads[i];
                    Squad.Banner.targetTrigger.SetActive(false);
                }
            }

        }
    }
}
