/*
 * Builds and tracks the player's squad counts for a battle, and spawns enemy squads that wait on a
 * delay or a trigger. Start runs after Awake has published the singleton. It fills TypeCounters
 * from map-editor defaults, tutorial defaults and the player's hired and premium units, then in
 * editor map mode places the saved tournament defence squads. Other code reads and lowers those
 * counts through GetSquadCount and RemoveCounter, which also keeps the unit panel in sync. Delayed
 * squads are queued with AddDelayedSquad and all launched by SpawnDelayedSquads; RemoveUsedSquads
 * later marks the hired units that fielded squads and sends one mass removal request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArmyController : MonoBehaviour
{
    public static ArmyController Instance;

    public bool MapEditor;
    public UnitCard[] UnitCards;
    public string MapName;
    public List<Player.UserUnitInfo> AllUnits = new List<Player.UserUnitInfo>();
    /// <summary>
    /// Keys are unit type IDs, except that all premium units share key 101; values are the counts
    /// pushed to the unit panel by RemoveCounter.
    /// </summary>
    public Dictionary<int, int> TypeCounters = new Dictionary<int, int>(); // (unitTypeID, spawnCounter)
    public List<ArmyInfo> DelayedSquadList = new List<ArmyInfo>(); // list of delayed (in time or trigger) squads
    private int UnitPremiumCount;

    public void AddDelayedSquad(ArmyInfo info)
    {
        DelayedSquadList.Add(info);
    }

    public void SpawnDelayedSquads()
    {
        // Every queued squad gets its own coroutine, so their timers run in parallel; the list
        // itself is left intact.
        foreach (ArmyInfo info in DelayedSquadList)
        {
            StartCoroutine(SpawnSquadWithDelay(info.Delay, info));
        }
    }

    public void SpawnTriggerSquad(ArmyInfo info)
    {
        // Spawned at once with the same team argument 2 as the delayed path, then handed to the
        // trigger check.
        Squad TriggeredSquad = BattleController.Instance.CreateSquadInit(info.pos, 2, info, Vector3.zero, false);

        BattleController.Instance.CheckSquadTriggers(TriggeredSquad);

        // A triggered spawn during tutorial step 2 moves the tutorial on to its next step.
        if (TutorialEngine.InProgress && (TutorialEngine.Instance.CurrentStepID == 2))
            TutorialEngine.Instance.TryNextStep();
    }

    IEnumerator SpawnSquadWithDelay(float Delay, ArmyInfo info)
    {
        // Adds up to one second either way, spreading squads with equal delays apart, e.g. a delay
        // of 5 lands somewhere between 4 and 6 seconds.
        Delay += Random.Range(-1.0f, 1.0f);
        yield return new WaitForSeconds(Delay);

        Squad TriggeredSquad = BattleController.Instance.CreateSquadInit(info.pos, 2, info, Vector3.zero, false);

        BattleController.Instance.CheckSquadTriggers(TriggeredSquad);
    }

    void Awake()
    {
        // Set in Awake so that other objects' Start methods can already reach Instance.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (MapEditor)
        {
            // The map editor gives every type ID 1 through 27 a count of 50, and hired units below
            // are still added on top, e.g. two hired type-3 units make 52.
            for (int i = 0; i < 27; i++)
            {
                if (!TypeCounters.ContainsKey(i + 1))
                {
                    TypeCounters.Add(i + 1, 50);
                }
                else TypeCounters[i + 1] = 50;
            }
        }

        if (!MapEditor && TutorialEngine.InProgress && (TutorialEngine.Instance.CurrentStepID <= 2))
        {
            // The loop runs once, so during the first tutorial steps only type 1 gets a count of
            // 2.
            for (int i = 0; i < 1; i++)
            {
                if (!TypeCounters.ContainsKey(i + 1))
                {
                    TypeCounters.Add(i + 1, 2);
                }
                else
                    TypeCounters[i + 1] = 2;
            }
        }

        if ((Player.Instance != null))
        {
            // Each hired, usable unit record adds one to its own type's counter and is listed in
            // AllUnits.
            foreach (KeyValuePair<int, Player.UserUnitInfo> userUnit in Player.UserUnits)
            {
                if (BalanceController.Instance.IsUnitUsable(userUnit.Value.unitID) && userUnit.Value.unitIsHired)
                {
                    AllUnits.Add(userUnit.Value);

                    UnitInfo stat = BalanceController.Instance.GetUnitInfo(userUnit.Value.unitID);
                    if (!TypeCounters.ContainsKey(userUnit.Value.unitID))
                    {
                        TypeCounters.Add(userUnit.Value.unitID, 1);

                    }
                    else
                        TypeCounters[userUnit.Value.unitID]++;
                }
            }

            // Premium units skip the hired check and all count toward the shared key 101.
            foreach (KeyValuePair<int, Player.UserUnitInfo> userUnit in Player.PremiumUnits)
            {
                if (BalanceController.Instance.IsUnitUsable(userUnit.Value.unitID))
                {
                    AllUnits.Add(userUnit.Value);

                    UnitInfo stat = BalanceController.Instance.GetPremiumUnit(userUnit.Value.unitID);
                    if (!TypeCounters.ContainsKey(101))
                    {
                        TypeCounters.Add(101, 1);
                    }
                    else
                        TypeCounters[101]++;
                }
            }

            // Pending removals are discarded here, before RemoveUsedSquads can add new ones.
            if (Player.Instance.UnitsPendingRemoval.Count > 0)
            {
                Player.Instance.UnitsPendingRemoval.Clear();
            }
        }

        if (MainController.CurrentBattleType != BattleType.CityCapture)
        {
            BalanceController.Instance.GetAviableUnits();
        }

        if (MainController.Instance.MapMode == MainController.MapModes.Editor)
        {
            Vector3 ForwardDir = Vector3.forward;
            // Saved positions are relative to the zone, so rotating them by RotationZ about the
            // vertical axis and then offsetting them by the zone's position gives world positions;
            // for RotationZ 90, forward (0,0,1) becomes (1,0,0).
            Quaternion Rot = Quaternion.AngleAxis(PlayerZone.Instance.RotationZ, Vector3.up);

            ForwardDir = Rot * Vector3.forward;

            EditDefenceController.Instance.ForwardDir = ForwardDir;

            int UnitPoints = 0;
            int MaxUnitPoints = Player.Def_TournamentPoints;

            foreach (KeyValuePair<int, Player.UserUnitInfo> userUnit in Player.UserTournamentDefenceUnits)
            {
                UnitInfo stat = BalanceController.Instance.GetUnitInfo(userUnit.Value.unitID);
                Vector3 spawnPos = Rot * userUnit.Value.UnitPosition;
                spawnPos += PlayerZone.Instance.ZoneRect.transform.position;

                ArmyInfo info = new ArmyInfo();
                info.TypeID = stat.ID;
                info.SpawnOrder = userUnit.Value.SpawnOrder;
                info.Rotation = PlayerZone.Instance.RotationZ;

                // A spawn order of 0 or less means the squad is placed at battle start and charged
                // against command points; higher orders go to the reinforcement panel instead.
                if (info.SpawnOrder <= 0)
                {
                    UnitPoints += stat.command_points;

                    // create new squads
                    Squad SpawnedSquad = BattleController.Instance.CreateSquad(spawnPos, Vector3.zero, 1, info, true, false);

                    SpawnedSquad.InitialPos = spawnPos;

                    BattleController.Instance.MySquads.Add(SpawnedSquad);

                    GameObject SquadZone = BattleController.Instance.PlaceSquadCollisionZones(spawnPos, SpawnedSquad);
                    BattleInterface.Instance.SquadRects.Add(SquadZone);
                }
                else
                {
                    DefenceReinforcementPanel.Instance.ReinforcedSquads.Add(info);
                }
            }

            // The limit is the player's tournament points, and the used amount is the sum over the
            // squads placed immediately.
            BattleInterface.Instance.SetCommandPointsAmount(MaxUnitPoints, UnitPoints);

            DefenceReinforcementPanel.Instance.UpdateSlots();
        }

        // Rebuilt last so the buttons reflect every counter set above.
        BattleInterface.Instance.unitPanel.RebuildButtons();

        if (MainController.CurrentBattleType == BattleType.CityCapture)
        {
            // For city capture the map name is built from the city ID, e.g. city 7 gives "1_7".
            MapName = "1_" + MainController.Instance.CurrentCity.ID;
        }
    }

    /// <summary>
    /// Lowers a type's count by one. When asked, and outside quest battles, it also removes a
    /// matching unit on the player side, then refreshes that type's panel button.
    /// </summary>
    public void RemoveCounter(int counter_type, bool RemoveFromServer)
    {
        if (TypeCounters.ContainsKey(counter_type))
        {
            TypeCounters[counter_type]--;
            if (RemoveFromServer && MainController.CurrentBattleType != BattleType.Quest)
            {
                Player.Instance.RemoveUnitByUnitID(counter_type);
            }
        }
        int units = TypeCounters[counter_type];
        BattleInterface.Instance.unitPanel.SetUnitCount(counter_type, units);
    }

    public void RemoveUsedSquads()
    {
        // Each fielded squad claims at most one hired record with its unit ID that is not yet
        // pending, so two squads of one type mark two different records.
        foreach (Squad s in BattleController.Instance.MySquads)
        {
            foreach (KeyValuePair<int, Player.UserUnitInfo> userUnit in Player.UserUnits)
            {
                if ((userUnit.Value.unitID == s.UnitID) && userUnit.Value.unitIsHired)
                {
                    if (!Player.Instance.UnitsPendingRemoval.ContainsKey(userUnit.Key))
                    {
                        Player.Instance.UnitsPendingRemoval.Add(userUnit.Key, userUnit.Value);
                        break;
                    }
                }
            }
        }

        // All marked records go out in a single mass removal call.
        if (Player.Instance.UnitsPendingRemoval.Count > 0)
        {
            ServerController.Instance.removeUnitMass();
        }
    }

    /// <summary>
    /// Unknown types report 0.
    /// </summary>
    public int GetSquadCount(int type)
    {
        if (TypeCounters.ContainsKey(type))
        {
            return TypeCounters[type];
        }
        else
        {
            return 0;
        }

    }
}
