/*
 * Drives a group of HeroAI units as one squad whose own transform acts as the group's anchor.
 * FixedUpdate calls MakeAction on every physics step and MakeDecision at most every 0.33 s.
 * MakeDecision looks for target squads through BattleController and switches to Fight when an
 * enemy is within CheckRange, returning to Move when none is. In Move, the anchor steers toward a
 * smoothed target point and away from nearby squads of its own side. Start reads HeroList, so the
 * list needs filling before then. RemoveHero and SubstractSquadHP track losses, rewards and
 * HP-percent triggers that spawn extra squads; the object is destroyed once no units are alive and
 * no triggered squads are pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Squad : MonoBehaviour
{
    /// <summary>
    /// Set by ForceNewTarget; while true, MakeDecision stops picking new targets and passes
    /// SquadTarget as the forced target to LookForTargetSquad, until that target becomes null.
    /// </summary>
    public bool ForceTarget = false;
    public Vector3 TargetPoint;
    public SquadState CurrentState;

    private Vector3 TempPos;

    public float Speed;
    private float RefSpeed;

    public int UnitCount;
    public int UnitHP;

    public int ID;
    public int InstanceID;
    public int UniqueID;
    /// <summary>
    /// Start sets AliveCount from this value rather than from HeroList.Count, and the banner is
    /// initialised with it as its unit total.
    /// </summary>
    public int MaxUnitCount = 100;

    public int Type;

    public int UnitID;
    public int Team;
    public int EnemyTeamID;

    public float FireDistance;
    public Squad EnemySquad;
    public List<HeroAI> HeroList = new List<HeroAI>();

    public int AliveCount;
    public bool ActiveFlag = false;

    public ArmyInfo SquadInfo;

    public bool TargetAchieved = false;

    public bool StayAsASquad = false;
    public BannerBehaviour Banner;


    /// <summary>
    /// Turned on by the first AddTriggerSubscriber call, which also creates TriggerSquads and
    /// spawnList; SubstractSquadHP only calls CheckTriggers while this is true.
    /// </summary>
    private bool isTrigger = false;
    public int TriggerSquadsCount;
    public List<ArmyInfo> TriggerSquads;

    public bool TestSquad = false;

    public float DamageBoost;

    public HeroComparer RandomCompare = new HeroComparer();
    public Squad SquadTarget;
    MeshRenderer BannerImg;
    public int Damage;
    public Vector3 InitialPos;
    [Space(15)]
    public int Reward;

    public bool UseBanner = false;

    public bool IsReinforcementSquad = false;

    public GameObject TargetPointImage;

    public float CurrentSquadHP;
    /// <summary>
    /// HP snapshot taken in Start; CheckTriggers divides by it to get the remaining HP percentage.
    /// </summary>
    float TotalSquadHP;

    public bool RushToFlag = false;
    public bool inDefence = false;

    private bool isActive = true;

    public int TotalDamageDealt;

    List<int> TriggersToSpawn;

    Squad SquadInSquadShootRange;

    /// <summary>
    /// Detection radius for enemy squads, kept at 3 or more by UpdateCheckRage.
    /// </summary>
    float CheckRange;
    private float SpeedConditionCoof = 1f;

    public bool ApriciateSomeoneInFront = false;
    public bool SomeOneInFront;
    Vector3 ClampedPos;
    /// <summary>
    /// Steering goal used by Move, copied from TargetPoint at most every 0.33 s and then offset to
    /// keep clear of neighbouring squads.
    /// </summary>
    public Vector3 AproxTargetPoint;
    /// <summary>
    /// Normalised XZ heading; Move compares it against directions to neighbours to tell squads
    /// ahead from squads beside.
    /// </summary>
    public Vector3 moveVector;

    /// <summary>
    /// Time of the last step spent following a squad ahead; while under one second old, Move keeps
    /// following instead of steering on its own.
    /// </summary>
    float ApriciateTimer;

    float lastAproxPositionUpdate = 0.0f;

    float UpdatePosTime;

    public float FightUpdatePosTime = 0.01f;
    public float LastSquadPosUpdate = 0.01f;

    private Vector3 TargetSquadPos;


    public void SetTargetPointImage(GameObject imgPoint)
    {
        TargetPointImage = imgPoint;
    }

    private float UpdateTime = 0.0f;

    List<ArmyInfo> spawnList;

    public bool RandomizeReloadTime;
    public bool debug;
    public TextMesh StateText;
    public TextMesh TargetPos;
    public GameObject TargetObj;

    /// <summary>
    /// Sets the speed of each hero, not the squad's own Speed, which moves the anchor.
    /// </summary>
    public void SquadSpeed(float val)
    {
        foreach (var hero in HeroList)
        {
            hero.Speed = val;
        }
    }

    /// <summary>
    /// Gives the banner to the hero standing closest to InitialPos, searching only within 100
    /// units, then initialises the banner with the HP of the first hero in the list as the per-unit
    /// HP.
    /// </summary>
    private void InitializeBanner()
    {
        HeroAI hero = null;
        float MinDistance = 100;
        foreach (var heroAI in HeroList)
        {
            float dist = Vector3.Distance(heroAI.transform.position, InitialPos);
            if(dist < MinDistance)
            {
                MinDistance = dist;
                hero = heroAI;
            }
        }

        hero.CarryingBanner = true;
        Banner.SetNewCarrier(hero);
        Banner.Ini(MaxUnitCount, Type, Team, HeroList[0].HP, Reward);
    }

    /// <summary>
    /// Banner setup runs first because it needs HeroList; HP and speed snapshots follow so later
    /// damage and slow effects have a baseline.
    /// </summary>
    void Start()
    {
        
        if (UseBanner)
        {
            InitializeBanner();

            //标记旗帜
            if(OffScreenController.Instance != null)
            {
                OffScreenController.Instance.InitializeSquadIndicator(ID, Type, Team, Banner.transform);
            }
        }
        
        // Move compares this against other squads' InstanceID to skip itself in the squad lists.
        InstanceID = GetInstanceID();

        // Only teams 1 and 2 map to each other; any other team keeps the existing EnemyTeamID.
        if (Team == 1)
        {
            EnemyTeamID = 2;
        }
        else if (Team == 2)
        {
            EnemyTeamID = 1;
        }

        ActiveFlag = true;

        AliveCount = MaxUnitCount;

        UpdateCheckRage();

        CurrentSquadHP = GetSquadHP();
        TotalSquadHP = CurrentSquadHP;

        // Baseline that SlowEffect scales and ResetConditionSpeed restores.
        RefSpeed = Speed;

 
        // Team 1 squads created after the battle has started in Rush mode skip the in-range enemy
        // check in MakeDecision while ActiveFlag is set.
        if(BattleInterface.Instance.reinforcementMode == BattleInterface.ReinforcementModes.Rush && Team == 1 && BattleController.Instance.BattleStarted)
        {
            RushToFlag = true;
        }
        
        // Units with UnitID 30 or above start inactive and in defence; MakeAction never calls Move
        // for them.
        if(UnitID >= 30)
        {
            ActiveFlag = false;
            inDefence = true;
        }
    }

    public void SetBannerPosition()
    {
        foreach(var item in HeroList)
        {
            
        }
    }

    /// <summary>
    /// Sets Move before checking for Fight, so only ForceTarget decides whether a new target is
    /// searched within 500 units; with no target found the state becomes Idle. Living heroes go
    /// back under squad control, and the anchor jumps to the living hero nearest TargetPoint
    /// (searched within 10000 units) and then 3 units toward the target.
    /// </summary>
    public void ReturnToMoveState()
    {
        Vector3 AvargePos = Vector3.zero;
        int UnitCounter = 0;

        CurrentState = SquadState.Move;

        float MinDistance = 10000;
        HeroAI ns = null;

        if (CurrentState != SquadState.Fight && ForceTarget == false)
        {

            SquadTarget = BattleController.Instance.LookForTargetSquad(transform.position, Team, 500, null);

            if (SquadTarget != null)
            {
                TargetPoint = SquadTarget.transform.position;
                

                ActiveFlag = false;
            }
            else
            {
                CurrentState = SquadState.Idle;
            }
        }

        foreach (var hero in HeroList)
        {
            if (!hero.IsDead)
            {
                hero.SquadControl = true;

                float dist = Vector3.Distance(TargetPoint, hero.transform.position);
                if (dist < MinDistance)
                {
                    MinDistance = dist;
                    ns = hero;
                }
            }
        }

        transform.position = ns.transform.position;

        Vector3 dir = TargetPoint - transform.position;

        transform.position += dir.normalized * 3.0f;
    }

    /// <summary>
    /// Averages the positions of every hero in the list, dead ones included.
    /// </summary>
    public Vector3 SetAvarageSquadPos()
    {
        Vector3 squadMiddlePos;

        squadMiddlePos = new Vector3();

        foreach (var item in HeroList)
        {
            squadMiddlePos += item.transform.position;
        }
        squadMiddlePos /= HeroList.Count;

        return squadMiddlePos;

    }

    /// <summary>
    /// Uses the random comparer, so each call gives a different order.
    /// </summary>
    public void Randomize()
    {
        HeroList.Sort(RandomCompare);
    }

    public bool HasTarget()
    {
        return true;
    }

    public void AddHero(HeroAI hero)
    {
        HeroList.Add(hero);
    }

    /// <summary>
    /// Dead or damaged-below-zero heroes add nothing, since only positive HP is summed.
    /// </summary>
    private float GetSquadHP()
    {
        float hp = 0;

        foreach (var hero in HeroList)
        {
            if(hero.HP > 0)
            {
                hp += hero.HP;
            }
            
        }

        return hp;
    }

    /// <summary>
    /// Keeps a running total instead of re-summing heroes, then updates the banner and, for trigger
    /// squads, checks HP thresholds.
    /// </summary>
    public void SubstractSquadHP(float Damage)
    {
        CurrentSquadHP -= Damage;
        Banner.UpdateStats(AliveCount, CurrentSquadHP);
        if (isTrigger)
        {
            CheckTriggers();
        }
    }

    /// <summary>
    /// Runs once per dead unit. The reward is settled on the first death only: a team 1 loss adds
    /// it to EnemyArmyPoints and requests a reinforcement, otherwise the banner's reward is
    /// disabled; Reward is then zeroed. Each death also removes one from the team's unit counter
    /// and grants one spell point.
    /// </summary>
    public void RemoveHero(HeroAI hero)
    {
        if (Reward != 0)
        {
            if(Team == 1)
            {
                BattleController.Instance.EnemyArmyPoints += Reward;
                BattleController.Instance.ReinforcementSpawnRequest();
            }
            else
            {
                if(Banner != null)
                    Banner.DisableReward();
            }
            Reward = 0;
        }

        AliveCount--;

        BattleInterface.Instance.RemoveFromUnitCounter(Team, 1);

        SpellController.Instance.ApplySpellPoint(1);

        if (UseBanner)
        {
            float hp = GetSquadHP();

            Banner.UpdateStats(AliveCount, hp);

        }

        // With trigger squads still pending, the object is only deactivated so SpawnSquad can
        // later destroy it; otherwise it is destroyed now.
        if (AliveCount <= 0)
        {
            BattleDataController.Instance.AddToSquadData(UnitID, Team, TotalDamageDealt, AliveCount);

            if (gameObject != null)
            {
                if (TriggerSquadsCount <= 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }

            }

        }
    }

    /// <summary>
    /// Each hero drops its current enemy target, lowering that enemy's TargetedValue count, so
    /// every hero retargets toward the forced squad.
    /// </summary>
    public void ForceNewTarget(Squad target)
    {

        ForceTarget = true;
        SquadTarget = target;
        TargetAchieved = false;
        CurrentState = SquadState.Move;

        for (int i = 0; i < HeroList.Count; i++)
        {
            HeroList[i].TargetSquad = target;
            if(HeroList[i].EnemyTarget != null)
            {
                HeroList[i].EnemyTarget.TargetedValue--;
                HeroList[i].EnemyTarget = null;
                HeroList[i].HasActualTarget = false;
            }
        }
    }

    /// <summary>
    /// Skipped entirely until the battle has started. First updates the travel target, then checks
    /// for enemies within CheckRange to enter Fight, then keeps TargetPoint on the target squad and
    /// clears a forced target once it is gone.
    /// </summary>
    private void MakeDecision()
    {

        if (!BattleController.Instance.BattleStarted)
        {
            return;
        }

        if (!TargetAchieved)
        {
            if (ActiveFlag)
            {
                if(SquadTarget != null)
                {
                }
            
                // An active squad within 2 units of its steering goal drops ActiveFlag, so the
                // next decision begins searching for target squads.
                if(Vector3.Distance(AproxTargetPoint, transform.position) < 2.0f)
                {
                    if(CurrentState != SquadState.Fight)
                    {
                        CurrentState = SquadState.Move;
                        ActiveFlag = false;
                    }
                    
                }
            }
            else
            {
                if (SquadTarget == null)
                {
                    if (ForceTarget == false)
                    {
                        SquadTarget = BattleController.Instance.LookForTargetSquad(transform.position, Team, 500, null);
                    }


                    if (SquadTarget != null)
                    {
                        TargetPoint = SquadTarget.transform.position;
                        
                        CurrentState = SquadState.Move;
                    }
                    else
                    {
                        CurrentState = SquadState.Idle;
                    }
                }
            }
        }
        else
        {
            // A squad marked as having reached its target but no longer fighting is reset so the
            // search branch runs again next time.
            if (CurrentState != SquadState.Fight)
            {
                TargetAchieved = false;
            }
        }

        // Active squads rushing to the flag skip the range check and keep marching.
        if(ActiveFlag == true && RushToFlag == true)
        {

        }
        else
        {
            Squad forcedTarget = ForceTarget ? SquadTarget : null;

            SquadInSquadShootRange = BattleController.Instance.LookForTargetSquad(transform.position, Team, CheckRange, forcedTarget);

            if (SquadInSquadShootRange != null)
            {
                // Entering Fight releases each hero from squad control so they act individually.
                if (CurrentState != SquadState.Fight)
                {
                    LastSquadPosUpdate = Time.time;
                    ActiveFlag = false;
                    TargetAchieved = true;
                    CurrentState = SquadState.Fight;

                    SquadTarget = SquadInSquadShootRange;

                    foreach(var hero in HeroList)
                    {
                        hero.SquadControl = false;
                    }
                }
            }
            else
            {
                // Fight is left only when the squad is not active; the range is recomputed because
                // deaths may have changed the shortest fire distance.
                if(CurrentState != SquadState.Move && CurrentState != SquadState.Idle && CurrentState != SquadState.Wait && ActiveFlag == false)
                {
                    ReturnToMoveState();
                    UpdateCheckRage();
                }
            }
        }

        if (ActiveFlag == false && SquadTarget != null)
        {
            TargetPoint = SquadTarget.transform.position;
        }

        // A forced target that has gone null clears the forcing and sends the squad and its heroes
        // back to normal targeting.
        if (ForceTarget == true && SquadTarget == null)
        {
            ForceTarget = false;
            TargetAchieved = false;
            ReturnToMoveState();

            for(int i = 0; i < HeroList.Count; i++)
            {
                HeroList[i].TargetSquad = null;
            }
        }
    }

    /// <summary>
    /// Uses the shortest fire distance among living heroes. Example: living heroes with 2 and 8
    /// give 2, raised to the minimum of 3; with no living hero under 500 the range falls back to
    /// 10.
    /// </summary>
    public void UpdateCheckRage()
    {
        float Earliest = 500;
        foreach (var hero in HeroList)
        {
            if (!hero.IsDead && hero.FireDistance < Earliest)
            {
                Earliest = hero.FireDistance;
            }
        }

        if(Earliest == 500)
        {
            Earliest = 10;
        }

        if(Earliest < 3)
        {
            Earliest = 3;
        }

        CheckRange = Earliest;
    }

    /// <summary>
    /// Does nothing during Fight. The steering goal is resampled at most every 0.33 s; team 1
    /// avoids squads in MySquads and only while inactive, other teams always avoid squads in
    /// EnemySquads, so each side steers around its own squads.
    /// </summary>
    private void Move()
    {

        if (CurrentState == SquadState.Fight)
        {
            return;
        }
        
        SomeOneInFront = false;

        if (Time.time - lastAproxPositionUpdate > 0.33f || lastAproxPositionUpdate == 0.0f)
        {
                AproxTargetPoint = TargetPoint;
                lastAproxPositionUpdate = Time.time;
                if (Team == 1)
                {
                       
                    if (ActiveFlag == false)
                    {
                        foreach (var squad in BattleController.Instance.MySquads)
                        {
                            if (squad != null)
                            {
                                if (InstanceID != squad.InstanceID && squad.CurrentState != SquadState.Fight)
                                {
                                    float dist = Vector3.Distance(squad.transform.position, transform.position);
                                    if (dist < BattleController.Instance.Range)
                                    {
                                        Vector3 dir1 = squad.transform.position - transform.position;
                                        dir1 = dir1.normalized;

                                        float angle = Vector3.Dot(this.moveVector, dir1);

                                        // A dot product between -0.95 and 0.95 means the neighbour
                                        // is beside rather than straight ahead or behind; the goal
                                        // is pushed directly away from it by (Range - dist) *
                                        // Strenght, e.g. Range 10, dist 4, Strenght 0.5 gives 3
                                        // units.
                                        if (angle > -0.95f && angle < 0.95f)
                                        {
                                            Vector3 ReplaceSideDirection = new Vector3(transform.position.x - squad.transform.position.x, 0, transform.position.z - squad.transform.position.z);
                                            ReplaceSideDirection = ReplaceSideDirection.normalized;

                                            if (debug)
                                            {
                                                Debug.DrawLine(transform.position, squad.transform.position, Color.red, 0.2f);
                                            }

                                            AproxTargetPoint += ReplaceSideDirection * (BattleController.Instance.Range - dist) * BattleController.Instance.Strenght;
                                        }
                                        else if (angle > 0.95f && dist <  (BattleController.Instance.Range / 2.0f))
                                        {
                                            // A neighbour nearly straight ahead within half the
                                            // range, and not slower than this squad, is followed:
                                            // the goal becomes one unit beyond that squad on the
                                            // line from this one.
                                            if ((Speed <= squad.Speed))
                                            {
                                                {

                                                    AproxTargetPoint = squad.transform.position - transform.position;
                                                    AproxTargetPoint = AproxTargetPoint.normalized;
                                                    AproxTargetPoint = squad.transform.position + AproxTargetPoint;

                                                    SomeOneInFront = true;

                                                    // While following, the heading is fixed toward the
                                                    // point past the leader and the method returns
                                                    // before the anchor moves this step.
                                                    if (Time.time - ApriciateTimer < 1.0f || ApriciateTimer == 100.0f)
                                                    {
                                                        moveVector = new Vector3(AproxTargetPoint.x - transform.position.x, 0, AproxTargetPoint.z - transform.position.z);
                                                        moveVector = moveVector.normalized;

                                                        ApriciateTimer = Time.time;

                                                        return;
                                                    }
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                        
                        
                      
                }
                else
                {
                   foreach (var squad in BattleController.Instance.EnemySquads)
                    {
                        if(squad != null)
                        {
                            if (InstanceID != squad.InstanceID && squad.CurrentState != SquadState.Fight)
                            {
                                float dist = Vector3.Distance(squad.transform.position, transform.position);
                                if (dist < BattleController.Instance.Range)
                                {
                                    Vector3 dir1 = squad.transform.position - transform.position;
                                    dir1 = dir1.normalized;

                                    float angle = Vector3.Dot(this.moveVector, dir1);

                                    if (angle > -0.95f && angle < 0.95f)
                                    {
                                        Vector3 ReplaceSideDirection = new Vector3(transform.position.x - squad.transform.position.x, 0, transform.position.z - squad.transform.position.z);
                                        ReplaceSideDirection = ReplaceSideDirection.normalized;

                                        AproxTargetPoint += ReplaceSideDirection * (BattleController.Instance.Range - dist) * BattleController.Instance.Strenght;
                                    }
                                    else if (angle > 0.95f && dist < (BattleController.Instance.Range / 2.0f))
                                    {
                                        if ((Speed <= squad.Speed))
                                        {


                                            AproxTargetPoint = squad.transform.position - transform.position;
                                            AproxTargetPoint = AproxTargetPoint.normalized;
                                            AproxTargetPoint = squad.transform.position + AproxTargetPoint;

                                            SomeOneInFront = true;

                                            if (Time.time - ApriciateTimer < 1.0f || ApriciateTimer == 100.0f)
                                            {
                                                moveVector = new Vector3(AproxTargetPoint.x - transform.position.x, 0, AproxTargetPoint.z - transform.position.z);
                                                moveVector = moveVector.normalized;

                                                ApriciateTimer = Time.time;

                                                return;
                                            }

                                        }

                                    }
                                }
                            }
                        }
                        
                    }

                 
                }
                       
        }
      
        moveVector = new Vector3(AproxTargetPoint.x - transform.position.x, 0, AproxTargetPoint.z - transform.position.z);
        moveVector = moveVector.normalized;


        // Moves the anchor by Speed units per FixedUpdate on the XZ plane only, leaving height
        // unchanged.
        TempPos = transform.position;
        TempPos.z += moveVector.z * Speed;
        TempPos.x += moveVector.x * Speed;

        transform.position = TempPos;
    }
    /// <summary>
    /// Idle does nothing; Wait turns into Move once the battle starts; Fight only refreshes the
    /// LastSquadPosUpdate timestamp after FightUpdatePosTime.
    /// </summary>
    private void MakeAction()
    {
        if(CurrentState == SquadState.Idle)
        {
            return;
        }

        if (CurrentState == SquadState.Wait)
        {
            if (BattleController.Instance.BattleStarted)
            {
                CurrentState = SquadState.Move;
            }
        }
        else if (CurrentState == SquadState.Move)
        {
            if (!inDefence)
            {
                Move();
            }

        }
        else if (CurrentState == SquadState.Fight)
        {
            if (Time.time - LastSquadPosUpdate > FightUpdatePosTime)
            {
                LastSquadPosUpdate = Time.time;
                Vector3 squadMiddlePos = Vector3.zero;

                if(AliveCount > 0)
                {
                }
            }
        }

    }

    private void LookForSquad()
    {
        BattleController.Instance.FindSquad(Team);
    }
    
    /// <summary>
    /// Debug labels update even while paused; pause stops both movement and decisions.
    /// </summary>
    private void FixedUpdate()
    {
        if (debug)
        {
            if (StateText)
            {
                StateText.text = string.Empty + CurrentState.ToString();
            }

            if (TargetPos)
            {
                TargetPos.text = string.Empty + AproxTargetPoint;
            }

            if (TargetObj)
            {
                TargetObj.SetActive(true);
                TargetObj.transform.position = TargetPoint;
            }
        }

        if (BattleController.Pause)
        {
            return;
        }

        MakeAction();

        // Decisions are throttled to once per 0.33 s while movement runs every physics step.
        if(Time.time - UpdateTime > 0.33f)
        {
            UpdateTime = Time.time;
            MakeDecision();
        }
    }

    /// <summary>
    /// Converts remaining HP to a percentage: 300 of 1000 gives 30, so a trigger with
    /// TriggerPercent 50 fires. Each trigger fires once, marked by isInitialized; fired triggers
    /// are queued and one SpawnSquad call is scheduled 0.1 s later, with IsInvoking preventing a
    /// second schedule.
    /// </summary>
    public void CheckTriggers()
    {
        int SquadTriggerToSpawn = 0;
        float CurrentHP = (CurrentSquadHP / TotalSquadHP) * 100;
        if(TriggerSquadsCount > 0)
        {
            for(int i=0; i<TriggerSquads.Count; i++)
            {
                ArmyInfo currInfo = TriggerSquads[i];

                if (!currInfo.isInitialized && currInfo.TriggerPercent > CurrentHP)
                {
                    TriggerSquads[i].isInitialized = true;
                    spawnList.Add(currInfo);
                    // Signals BattleController that a spawn is pending until SpawnSquad clears it.
                    BattleController.Instance.SpawnInActon = true;
                    if(!IsInvoking("SpawnSquad"))Invoke("SpawnSquad", 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Spawns every queued trigger squad and lowers the pending count by the same amount; if the
    /// squad has no units left and nothing is pending, it is destroyed here instead of in
    /// RemoveHero.
    /// </summary>
    public void SpawnSquad()
    {
        foreach(var item in spawnList)
        {
            ArmyController.Instance.SpawnTriggerSquad(item);
        }

        TriggerSquadsCount -= spawnList.Count;

        spawnList.Clear();

        BattleController.Instance.SpawnInActon = false;

        if (TriggerSquadsCount <= 0 && AliveCount <= 0)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Keeps SpawnInActon set for one frame before spawning a single trigger squad.
    /// </summary>
    IEnumerator SpawnTriggerSquad(ArmyInfo trigger)
    {

        Debug.Log("Spawn coroutine started");

        BattleController.Instance.SpawnInActon = true;
        yield return new WaitForEndOfFrame();
        BattleController.Instance.SpawnInActon = false;

        ArmyController.Instance.SpawnTriggerSquad(trigger);
    }

    /// <summary>
    /// The list stores the caller's own ArmyInfo object, so setting isInitialized in CheckTriggers
    /// is visible wherever else that object is held.
    /// </summary>
    public void AddTriggerSubscriber(ArmyInfo info)
    {
        if (!isTrigger)
        {
            isTrigger = true;
            TriggerSquads = new List<ArmyInfo>();
            spawnList = new List<ArmyInfo>();
        }

        ArmyInfo newInfo = new ArmyInfo();
        newInfo = info;
        TriggerSquads.Add(newInfo);
        TriggerSquadsCount++;
    }

    /// <summary>
    /// The banner goes to the first living hero in list order; if all are dead, the banner's
    /// carrier is left unchanged.
    /// </summary>
    public void BannerCarrierDied()
    {
        HeroAI hero = null;
        foreach(HeroAI he in HeroList)
        {
            if(he.IsDead == false)
            {
                hero = he;
                hero.CarryingBanner = true;
                break;
            }
        }

        if(hero == null)
        {
        }
        else
        {
            Banner.SetNewCarrier(hero);
        }

    }

    /// <summary>
    /// Removes the squad from BattleController.MySquads, then destroys each hero's object and the
    /// squad's own object.
    /// </summary>
    public void DeleteSelf()
    {
        BattleController.Instance.MySquads.Remove(this);
        foreach(HeroAI hero in HeroList)
        {
            Destroy(hero.gameObject);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Precent is a fraction: 0.3 gives Speed = 0.7 * RefSpeed. Any pending reset is cancelled
    /// first, so repeated slows do not stack; the latest one applies and lasts one second from its
    /// call.
    /// </summary>
    public void SlowEffect(float Precent)
    {
        CancelInvoke("ResetConditionSpeed");
        SpeedConditionCoof =  1.0f - Precent;
        Speed = RefSpeed * SpeedConditionCoof;


        Invoke("ResetConditionSpeed", 1.0f);
    }

    public void ResetConditionSpeed()
    {
        SpeedConditionCoof = 1.0f;
        Speed = RefSpeed;
       
    }

    /// <summary>
    /// Casts the spell currently selected in the battle interface on this squad.
    /// </summary>
    public void SquadButtonPressed()
    {
        LogController.Log("SquadButtonPressed, unit id: " + UnitID, LogController.LogType.Info);

        SpellController.Instance.SpellCasted(BattleInterface.Instance.GetSelectedSpellID(), this);
    }

}
