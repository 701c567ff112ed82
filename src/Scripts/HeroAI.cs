/*
 * Drives one battle unit. Update runs MakeDecision about ten times a second, which sets
 * CurrentState and NavigationState from squad orders, the enemy target, distances and reload
 * status, then calls MakeAction to update facing and animation. FixedUpdate moves the unit toward
 * TargetPoint while it walks. OnAnimFinished applies what each finished animation means: damage,
 * ammo use, reload steps and death. A shared cell grid and reservation checks in BattleController
 * keep shooters from blocking each other. MySquad must be assigned before Start runs, because
 * Start reads its initial position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StateMachine;
using UnityEngine;
using ConstantData;
using GameData;
using PathFinding;
using UnityEngine.AI;

public class HeroAI : MonoBehaviour
{
    /// <summary>
    /// Visual driver for the hero; either the single child AnimCharacter, or, for Independent
    /// heroes, the one picked from AnimCollection for the current projection.
    /// </summary>
    public AnimCharacter Character;
    /// <summary>
    /// MakeAction compares this with CurrentState to decide whether to re-issue the animation;
    /// ActionByState writes it after each re-issue.
    /// </summary>
    public HeroState PrevState;
    public HeroState CurrentState;

    /// <summary>
    /// World point FixedUpdate walks toward; only x and z are used.
    /// </summary>
    public Vector3 TargetPoint;

    public Vector3 tempVector = Vector3.zero;
    public Vector3 Direction = Vector3.zero;
    /// <summary>
    /// Direction index from BattleController.DefineProjection; values above 5 are drawn mirrored
    /// and mapped back to 4, 3 and 2 by GetAnimProjection.
    /// </summary>
    public int Projection = 1;
    public int UnitID = 1;

    /// <summary>
    /// With the default -1, no distance can fall below it, so the blind-zone branch in MakeDecision
    /// is reached only when a positive value is set.
    /// </summary>
    public float BlindDistance = -1f;

    public Transform ThisTransform;
    Vector3 TempPos;
    /// <summary>
    /// Distance moved per FixedUpdate step, not scaled by deltaTime; Update recomputes it every 0.1
    /// s from RefSpeed.
    /// </summary>
    public float Speed = 0;
    public float RefSpeed;
    bool Targeted = false;

    /// <summary>
    /// Throttles MakeDecision to roughly ten calls per second.
    /// </summary>
    float LastUpdateTime = 0;

    public Squad MySquad = null;
    public int FullHP;
    public int HP;

    /// <summary>
    /// While true and no actual target is held, the hero keeps its formation slot through
    /// MoveInSquad.
    /// </summary>
    public bool SquadControl = true;
    /// <summary>
    /// Set on the target by SearchNewEnemy; Disappear clears it on this hero's target.
    /// </summary>
    public HeroAI ShootedByHero;

    /// <summary>
    /// Offset from the squad transform to this hero's formation slot.
    /// </summary>
    public Vector3 SquadInitPos;
    /// <summary>
    /// Unit vector from the squad centre to this hero, refreshed every 0.2 s in Update; zero when
    /// the hero stands exactly on the centre, which callers test before using it.
    /// </summary>
    public Vector3 NegativeDirToSquad;
    public Vector3 InitHeroPos;
    public float SquadInitDirMagnitude;

    /// <summary>
    /// Facing direction; it changes only when a non-zero heading is computed, so a hero standing on
    /// its target keeps its last facing.
    /// </summary>
    public Vector3 GlobalDirection;

    public bool IsDead = false;

    /// <summary>
    /// Starts at -1 so the first MakeAction always applies a projection.
    /// </summary>
    public int LastProjection = -1;
    bool Initialized = false;

    /// <summary>
    /// True selects a separate AnimCharacter per projection from AnimCollection; false uses one
    /// child AnimCharacter for every projection.
    /// </summary>
    public bool Independent = false;

    AnimCollection AnimationCollection;

    public int TeamID;
    public float FireDistance = 0;

    /// <summary>
    /// Set when a shot animation ends; while true MakeDecision keeps the hero in Reload. It is
    /// cleared by the Kick, Reload and Reload3 animations, by super shots, when no enemies remain,
    /// when no target is found, and on death.
    /// </summary>
    public bool wait_for_reload;

    public HeroAI EnemyTarget = null;
    public Squad TargetSquad;
    Vector3 tempTarget;
    public bool HasEnemyTarget = false;
    /// <summary>
    /// WayPoint is the sidestep point used in FindPlace; reaching within 1 unit of PathPoint ends
    /// FindPath.
    /// </summary>
    Vector3 WayPoint, PathPoint;

    /// <summary>
    /// Grid cell this hero has marked in BattleController; a positive x means a cell is held, and
    /// (-1,-1) means none.
    /// </summary>
    public Vector2 TargetCell = new Vector2(-1f, -1f);
    Vector3 LastMarkedPos = Vector3.zero;
    /// <summary>
    /// Start of the 0.8 s window in which a hero in FindPlace must reach its WayPoint.
    /// </summary>
    float LastPositionTime = 0;

    int PathProgress = 0;

    GameObject CurrentFire;

    public TextMesh DebugText;

    private UnityEngine.AI.NavMeshAgent NavAgent;

    public int StopReloadValue = 0;

    public NavigationType NavigationState = NavigationType.Free;

    public int TargetedValue = 0;
    /// <summary>
    /// Heroes currently engaging this one; a dying attacker removes itself and decrements
    /// TargetedValue.
    /// </summary>
    public List<HeroAI> Attackers;
    public bool Full = true;

    /// <summary>
    /// An Ammo of 0 at Start marks the unit as melee.
    /// </summary>
    public int Ammo = 0;
   
    public int ReloadTime = 0;
    public int DamageRanged = 0;
    public int DamageMelee = 0;

    /// <summary>
    /// The Ref fields hold baseline values so that temporary changes to the live stats can be
    /// restored.
    /// </summary>
    [HideInInspector]
    public int RefArmorRanged = 0;
    [HideInInspector]
    public int RefArmorMelee = 0;
    [HideInInspector]
    public int RefDamageRanged = 0;
    [HideInInspector]
    public int RefDamageMelee = 0;
    [HideInInspector]
    public int RefAmmo = 0;
    [HideInInspector]
    public float RefFireDistance;

    /// <summary>
    /// Armor values are percentages; incoming damage is multiplied by 1 - armor / 100.
    /// </summary>
    public int ArmorRanged = 0;
    public int ArmorMelee = 0;
    /// <summary>
    /// Percent chance that a finished shot deals damage.
    /// </summary>
    public int HitChance = 0;    
    public bool CarryingBanner = false;
    /// <summary>
    /// Snapshots the current damage values so that later boosts can be undone with
    /// ResetDamageToRef.
    /// </summary>
    public void SetRefDamage()
    {
        RefDamageMelee = DamageMelee;
        RefDamageRanged = DamageRanged;
    }
    public void ResetDamageToRef()
    {
        DamageMelee = RefDamageMelee;
        DamageRanged = RefDamageRanged;
    }

    bool Reloading = false;
    /// <summary>
    /// False with SquadControl set means the hero follows the squad; otherwise MakeDecision runs
    /// the engagement logic.
    /// </summary>
    public bool HasActualTarget = false;

    /// <summary>
    /// Speed multiplier applied only while sidestepping in FindPlace.
    /// </summary>
    public float FightSpeedCoof;
    /// <summary>
    /// Per-hero random amplitude for the speed wobble in Update.
    /// </summary>
    float Coof;

    public bool UsesAmmo = false;
    public bool isMelee;
    /// <summary>
    /// Set when a ranged hero runs out of ammo and switches to melee range.
    /// </summary>
    public bool CloseFightMode = false;

    float TimeCheckTimer = 0;

    float StartFindPlaceTime = 0;

    /// <summary>
    /// When true, ActionByState calls CustomReloadAction instead of playing the standard reload
    /// animation.
    /// </summary>
    public bool CustomReload = false;
    public bool ShootOntly = false;

    /// <summary>
    /// Set for UnitID 30 and above; such heroes skip MoveInSquad and FindPlace, and do not walk
    /// while they have ammo.
    /// </summary>
    private bool inDefence;
    /// <summary>
    /// Extra damage added only against heroes whose squad Type is 3.
    /// </summary>
    public int DamageBoost;
    /// <summary>
    /// Each shot that ends while this is positive skips the reload and uses up one.
    /// </summary>
    public int SuperShotsAmount;

    /// <summary>
    /// Phase passed to BattleController.GetSin for the speed wobble.
    /// </summary>
    float p;
    public bool ApplyP;

    public void UsesCustomReload(bool value)
    {
        CustomReload = value;
    }
    /// <summary>
    /// Caches the transform early so that Start and every later method can rely on ThisTransform.
    /// </summary>
    void Awake()
    {
        ThisTransform = GetComponent<Transform>();
    }

    /// <summary>
    /// Must run after MySquad is assigned. It classifies the hero as melee or ranged from Ammo,
    /// stores the baseline stats, randomizes the speed wobble and selects the initial animation.
    /// </summary>
    public void Start()
    {
        BattleController.OnTimeResume += Resume;
        InitHeroPos = ThisTransform.position;
        SquadInitDirMagnitude = (InitHeroPos - MySquad.InitialPos).magnitude;

        if (Ammo == 0)
        {
            UsesAmmo = false;
            isMelee = true;
        }
        else
        {
            UsesAmmo = true;
            isMelee = false;
        }

        FullHP = HP;
        RefSpeed = Speed;
        RefFireDistance = FireDistance;

        RefArmorMelee = ArmorMelee;
        RefArmorRanged = ArmorRanged;
        // Random.Range over ints returns 0 to 4, so p is one of 0, 0.5, 1, 1.5 or 2.
        p = UnityEngine.Random.Range(0, 5) * 0.5f;

        // For Speed 0.05, Coof lies between 0.3 and 1.3.
        Coof = UnityEngine.Random.value + (Speed * 10) - 0.2f;

        // The integer range gives 0, 1 or 2, so about one hero in three gets the speed wobble.
        if (UnityEngine.Random.Range(0, 3) == 0)
        {
            ApplyP = true;
        }

        Direction = GlobalDirection;

        int proj = BattleController.DefineProjection(Direction);

        if (!Independent)
        {
            Character = GetComponentInChildren<AnimCharacter>();
            Character.CurrentHero = this;
        }
        else
        {
            InitializeAnimation(proj);
        }

        int Reload = UnityEngine.Random.Range(0, BattleController.Instance.MaxRandomReload) * BattleController.Instance.ReloadStep;
        // Six times ReloadTime; for example, ReloadTime 3 gives 18.
        StopReloadValue = ReloadTime * 6;

        // The same threshold of 30 is used when choosing corpse sprites in OnAnimFinished.
        if (UnitID >= 30)
        {
            inDefence = true;
        }
    }

    /// <summary>
    /// Removes the handler from the static OnTimeResume event so it no longer calls into this hero.
    /// </summary>
    void OnDestroy()
    {
        BattleController.OnTimeResume -= Resume;
    }

    /// <summary>
    /// Restores the normal animation rate after pause handling set it to 0.
    /// </summary>
    public void Resume()
    {
        Character.SetTime(1);
    }

    /// <summary>
    /// Aims one unit away along the normalized direction. For (3,0,4) the target is the position
    /// plus (0.6,0,0.8). This also sets TargetPoint and GlobalDirection through SetTarget.
    /// </summary>
    public void SetInitDirection(Vector3 direction)
    {
        direction = direction.normalized;
        tempVector.x = ThisTransform.position.x + direction.x;
        tempVector.z = ThisTransform.position.z + direction.z;
        SetTarget(tempVector);
    }

    /// <summary>
    /// Chooses the AnimCharacter for this projection, activates it and links it back to this hero.
    /// </summary>
    public void InitializeAnimation(int projection)
    {
        AnimationCollection = GetComponent<AnimCollection>();

        Character = AnimationCollection.getProjection(projection);
        AnimationCollection.SetActive(projection);

        Character.CurrentHero = this;
    }

    public void InitializeStats(UnitInfo unitInfo)
    {
    }

    /// <summary>
    /// Stores the target and turns GlobalDirection toward it on the XZ plane; a target at the
    /// hero's own x and z leaves the facing unchanged.
    /// </summary>
    public void SetTarget(Vector3 target)
    {
        TargetPoint = target;
        Targeted = true;
        tempVector = new Vector3(TargetPoint.x - ThisTransform.position.x, 0, TargetPoint.z - ThisTransform.position.z);
        tempVector = tempVector.normalized;
        if (tempVector.x != 0 || tempVector.z != 0)
        {
            GlobalDirection = tempVector;
        }
        tempVector = tempVector + NegativeDirToSquad;

    }

    /// <summary>
    /// Damage is capped at the remaining HP, so team and squad totals drop by at most the HP left.
    /// HP 10 with damage 25 subtracts 10. With damage 3.7, the totals drop by 3.7 but HP drops by 3
    /// because of the int cast. Does nothing once HP is 0 or less.
    /// </summary>
    public void TakeDamage(float Damage)
    {
        if (HP > 0)
        {
            if (HP >= Damage)
            {
                BattleInterface.Instance.SubstractTeamHP(TeamID, Damage);
                MySquad.SubstractSquadHP(Damage);
                HP -= (int)Damage;
            }
            else
            {
                BattleInterface.Instance.SubstractTeamHP(TeamID, HP);
                MySquad.SubstractSquadHP(HP);
                HP -= HP;
            }
            
        }

    }

    /// <summary>
    /// Turns GlobalDirection toward the point without changing TargetPoint.
    /// </summary>
    public void SetWayTarget(Vector3 target)
    {
        Targeted = true;
        tempVector.x = target.x - ThisTransform.position.x;
        tempVector.y = 0;
        tempVector.z = target.z - ThisTransform.position.z;
        tempVector = tempVector.normalized;
        if (tempVector.x != 0 || tempVector.z != 0)
        {
            GlobalDirection = tempVector;
        }
    }

    public void SetDirection()
    {
        Vector3 Dir = new Vector3(TargetPoint.x - ThisTransform.position.x, 0, TargetPoint.z - ThisTransform.position.z).normalized;
        Direction = Dir.normalized;
    }

    /// <summary>
    /// While set, Update reapplies the team outline material every frame, green for team 1 and red
    /// otherwise; ResetHighlight restores the default material.
    /// </summary>
    bool HighlightMode = false;
    public void Highlight()
    {
        HighlightMode = true;
    }
    public void ResetHighlight()
    {
        Character.Renderer.material = BattleController.Instance.HeroDefaultMaterial;
        HighlightMode = false;
    }
    /// <summary>
    /// The highlight is applied before the pause check so it also shows while paused. During pause
    /// the animation is frozen and no decision or speed update runs.
    /// </summary>
    void Update()
    {
        if (HighlightMode)
        {
            if (TeamID == 1) {
                Character.Renderer.material = BattleController.Instance.HeroGreenOutline; }
            else
                Character.Renderer.material = BattleController.Instance.HeroRedOutline;
        }
        
        if (BattleController.Pause)
        {
            Character.SetTime(0);
            return;
        }

        if (Time.time - LastUpdateTime > 0.1f)
        {
            LastUpdateTime = Time.time;
            MakeDecision();

            if (ApplyP)
            {
                if (RefSpeed > 0)
                {
                    // Only for heroes with ApplyP and non-zero base speed. With Coof 1 the offset
                    // is 0.02 times GetSin(p), and the result is scaled by any active slow. If
                    // RefSpeed is 0, Speed is left unchanged.
                    Speed = (RefSpeed + (Coof / 5) * BattleController.Instance.GetSin(p) / 10) * SpeedConditionCoof;
                }
            }
            else
            {
                Speed = RefSpeed * SpeedConditionCoof;
            }
        }

        // Refreshes the outward direction from the squad centre every 0.2 s; targeting code uses
        // it to offset aim points.
        if (MySquad != null && Time.time - TaskTime > 0.2f)
        {
            TaskTime = Time.time;
            Vector3 negDir = (ThisTransform.position - MySquad.transform.position).normalized;
            NegativeDirToSquad = negDir;
        }
    }

    float TaskTime = 0;

    bool ActionInProgress = false;

    Vector3 dir;
    float DirRoutTime;
    float ReloadValue;
    float preDelay;
    int ReloadCount;

    /// <summary>
    /// Reacts to finished animations by name. Death spawns a corpse once and deactivates the hero.
    /// Shoot consumes ammo, shows the muzzle flash, rolls the hit and starts waiting for reload.
    /// Kick deals melee damage. The reload names end or advance the reload.
    /// </summary>
    public virtual void OnAnimFinished(string anim_name)
    {
        if (anim_name == "Dead")
        {
            if (CurrentState != HeroState.Disappear)
            {
                CurrentState = HeroState.Disappear;
                int proj = Character.Projection;
                int unitType = UnitID;
                // Unit IDs 30 and above share corpse art with lower IDs; for example, 30 maps to
                // 9.
                if (unitType >= 30)
                {
                    unitType -= 21;
                }

                GameObject DeadObject = BattleStorage.Instance.GetTypedDeadObject(unitType, proj);
                // Dictionary key of the form unitType_projection_team, for example "9_3_1".
                if (BattleStorage.Instance.DeadSpriteDictionary.ContainsKey(string.Empty + unitType + "_" + proj + "_" + TeamID))
                {
                    DeadObject.GetComponent<SpriteRenderer>().sprite = BattleStorage.Instance.getDeadSprite(unitType, proj, TeamID);
                }
                    if (DeadObject != null)
                    {
                        float Multi = 1f;
                        // Mirrored projections, those above 5, flip the corpse's x offset.
                        if (Projection > 5)
                        {
                            Multi = -1f;
                        }
                        Vector3 temp = ThisTransform.position;
                        temp.x += DeadObject.transform.localPosition.x * Multi;
                        temp.z += DeadObject.transform.localPosition.z;

                        GameObject TempObject = Instantiate(DeadObject, temp, ThisTransform.rotation);
                        TempObject.transform.SetParent(BattleController.Instance.ArmyRoot.transform);
                    }
            }
            Disappear();
            LateDestroy();

        }
        else if (anim_name == "Shoot")
        {
            string UnitAnimName = string.Empty + Character.UnitType + ".Reload";
            // Units whose Reload animation is listed in ExceptionAnimations do not wait for a
            // reload after shooting.
            if (!BattleController.Instance.ExceptionAnimations.Contains(UnitAnimName))
            {
                wait_for_reload = true;
            }

            if (Ammo > 0)
            {
                DelayedFire(0.65f);
                Ammo--;
            }

            if (EnemyTarget != null)
            {
                // With ArmorRanged 20 and DamageRanged 10, fBox is 0.8 and damage is 8; with
                // DamageBoost 5 against a Type 3 squad it becomes 12.
                float fBox = 1f - (EnemyTarget.ArmorRanged / 100f);
                float Damage = (DamageRanged) * fBox;

                if (EnemyTarget.MySquad.Type == 3 && DamageBoost > 0)
                {
                    Damage = ((DamageRanged + DamageBoost)) * fBox;
                }

                float TargetHitChance = (HitChance) / 100f;

                float Rand = UnityEngine.Random.value;

                // HitChance is a percentage; at 100 the roll always hits, because Random.value
                // never exceeds 1.
                if (Rand <= TargetHitChance)
                {
                    DoDamage(Damage, EnemyTarget);
                }

            }

            // Once no enemy remains there is nothing to reload for.
            if (!BattleController.Instance.CheckIfEnemyExists(TeamID))
            {
                wait_for_reload = false;
            }

            if (SuperShotsAmount > 0)
            {
                wait_for_reload = false;
                SuperShotsAmount--;
            }
        }
        else if (anim_name == "Kick")
        {
            if (EnemyTarget != null)
            {
                // DamageMelee 7 against ArmorMelee 30 gives 4.9, truncated to 4; with DamageBoost
                // 5 against a Type 3 squad it gives 8.4, which is not truncated.
                float fKick = 1f - (EnemyTarget.ArmorMelee / 100f);
                float Damage = (int)((DamageMelee) * fKick);

                if (EnemyTarget.MySquad.Type == 3 && DamageBoost > 0)
                {
                    Damage = (DamageMelee + DamageBoost) * fKick;
                }

                DoDamage(Damage, EnemyTarget);
            }

            wait_for_reload = false;
        }
        
        else if (anim_name == "Reload")
        {
            wait_for_reload = false;
            CurrentState = HeroState.Idle;
        }
        else if (anim_name == "Reload1")
        {
            // Setting PrevState to NullReload makes it differ from CurrentState, which is still
            // Reload, so the next MakeAction re-issues the reload animation for the following
            // stage.
            PrevState = HeroState.NullReload;
        }
        else if (anim_name == "Reload2")
        {
            PrevState = HeroState.NullReload;
        }
        else if (anim_name == "Reload3")
        {
            wait_for_reload = false;
            CurrentState = HeroState.Idle;
        }
        else if (anim_name == "Ready")
        {
        }

        ActionInProgress = false;
    }

    /// <summary>
    /// Applies damage and credits it to the squad total. Negative damage becomes 0. Lethal damage
    /// passes HP + 1, so TakeDamage zeroes HP, and only the remaining HP is credited: HP 6 with
    /// damage 8.5 credits 6. Non-lethal 3.7 credits 3.
    /// </summary>
    public void DoDamage(float Damage, HeroAI EnemyTarget)
    {
        if (Damage < 0f)
        {
            Damage = 0f;
        }

        int i = 0;
        if (Damage >= EnemyTarget.HP)
        {
            i = EnemyTarget.HP;
            EnemyTarget.TakeDamage(((int)EnemyTarget.HP) + 1);
        }
        else
        {
            i = (int)Damage;
            EnemyTarget.TakeDamage(Damage);
        }

        MySquad.TotalDamageDealt += i;

        if (EnemyTarget.HP < 0)
        {
            EnemyTarget.HP = 0;
        }
    }

    public int GetProjection()
    {
        return Projection;
    }

    /// <summary>
    /// Invoke by method name; StopFire cancels a muzzle flash that is still pending.
    /// </summary>
    public void DelayedFire(float time)
    {
        Invoke("MakeFire", time);
    }

    public void StopFire()
    {
        CancelInvoke("MakeFire");
    }

    /// <summary>
    /// Keeps a single flash object per hero. It is created on first use at 0.75 above the hero,
    /// then repositioned at 0.3 above on later shots. It is rotated by the projection's angle and
    /// hidden again 0.8 s later.
    /// </summary>
    public void MakeFire()
    {
        GameObject Prefab = BattleController.Instance.FirePrefab;

        if (CurrentFire == null)
        {
            float angle = BattleController.DefineAngle(Projection);

            FirePos.x = ThisTransform.position.x;
            FirePos.y = ThisTransform.position.y + 0.75f;
            FirePos.z = ThisTransform.position.z;

            Quaternion q = Quaternion.identity;
            q.eulerAngles = new Vector3(0, angle, 0);
            CurrentFire = Instantiate(Prefab, FirePos, q);
            CurrentFire.transform.localScale = Prefab.transform.localScale;

            CurrentFire.transform.localRotation = q;
            CurrentFire.transform.SetParent(BattleController.Instance.ArmyRoot.transform);
        }
        else
        {
            FirePos.x = ThisTransform.position.x;
            FirePos.y = ThisTransform.position.y + 0.3f;
            FirePos.z = ThisTransform.position.z;

            float angle = BattleController.DefineAngle(Projection);

            Quaternion q = Quaternion.identity;
            q.eulerAngles = new Vector3(0, angle, 0);
            CurrentFire.transform.localRotation = q;
            CurrentFire.transform.position = FirePos;

            CurrentFire.SetActive(true);
        }

        Invoke("DisableFire", 0.8f);
    }

    public void DisableFire()
    {
        CurrentFire.SetActive(false);
    }

    /// <summary>
    /// Does nothing until the battle starts. While the squad has a target, the hero walks to its
    /// slot, the squad position plus SquadInitPos. A squared distance of 0.0025 equals 0.05 units,
    /// below which the hero idles. A fighting squad also makes each hero look for an enemy.
    /// </summary>
    void MoveInSquad()
    {
        if (!BattleController.Instance.BattleStarted) return;
        if (MySquad.HasTarget())
        {
            tempVector.x = MySquad.transform.position.x + SquadInitPos.x;
            tempVector.y = 0;
            tempVector.z = MySquad.transform.position.z + SquadInitPos.z;
            SetTarget(tempVector);

            float dist = Vector3.SqrMagnitude((TargetPoint - ThisTransform.position));
            if (dist > 0.0025f && Speed > 0)
            {
                CurrentState = HeroState.Walk;
            }
            else
            {
                CurrentState = HeroState.Idle;
            }
        }
        else
        {
            CurrentState = HeroState.Idle;
        }

        if (MySquad.CurrentState == SquadState.Fight)
        {
            SearchNewEnemy();
        }
    }

    /// <summary>
    /// Chooses CurrentState and NavigationState for this tick, then calls MakeAction. The later
    /// checks, from reload to no enemies left, override the earlier branches in that order.
    /// </summary>
    void MakeDecision()
    {
        // Death path: the hero leaves its target's attacker list, cancels any pending flash,
        // applies Death immediately and skips the rest.
        if (HP <= 0)
        {
            if (EnemyTarget != null && HasActualTarget)
                if (EnemyTarget.Attackers.Contains(this))
                {
                    EnemyTarget.Attackers.Remove(this);
                    EnemyTarget.TargetedValue--;
                    HasActualTarget = false;
                }
            CurrentState = HeroState.Death;
            StopFire();
            wait_for_reload = false;

            MakeAction();
            return;
        }
        if (MySquad != null)
        {
            if (!HasActualTarget && SquadControl)
            {
                if (!inDefence)
                {
                    MoveInSquad();
                }
            }
            else
            {
                // True only when the current target exists and is still alive; otherwise a new
                // enemy is searched for.
                bool newEnemySearch = true;

                if (EnemyTarget == null)
                {
                    newEnemySearch = false;
                }
                if (EnemyTarget != null)
                {
                    if (EnemyTarget.HP <= 0)
                    {
                        newEnemySearch = false;
                    }
                }

                if (!wait_for_reload)
                {
                    if (newEnemySearch)
                    {
                        float Distance = 0;
                        bool DoActifiedLogic = false;

                        // Free navigation aims at the enemy, pushed one unit outward from the
                        // squad when the hero's position, taken as a vector from the world origin,
                        // points along NegativeDirToSquad.
                        if (NavigationState == NavigationType.Free)
                        {
                            Vector3 LocalTarget = EnemyTarget.ThisTransform.position;
                            if (NegativeDirToSquad != Vector3.zero)
                            {
                                if (Vector3.Dot(ThisTransform.position, NegativeDirToSquad) > 0)
                                { 
                                    Vector3 temp = NegativeDirToSquad;
                                    temp = temp.normalized;
                                    LocalTarget = LocalTarget + temp;
                                }
                            }
                            SetTarget(LocalTarget);

                            Distance = Vector3.Distance(ThisTransform.position, EnemyTarget.ThisTransform.position);
                            if (NavigationState == NavigationType.Free)
                            {
                                // The hero fires only inside the ring (BlindDistance,
                                // FireDistance]. With FireDistance 6 and BlindDistance 1: at 4 it
                                // fires, at 0.5 the blind-zone hook runs, and at 8 it walks.
                                if (Distance <= FireDistance && Distance > BlindDistance)
                                {
                                    DoActifiedLogic = true;
                                }
                                else if (Distance < BlindDistance)
                                {
                                    DoActifiedLogic = false;
                                    EnemyIsInBlindZone();
                                }
                            }
                        }
                        else if (NavigationState == NavigationType.FindPlace)
                        {
                            if (!inDefence)
                            {

                                Distance = Vector3.Distance(ThisTransform.position, WayPoint);


                                // The sidestep gets 0.8 s. Reaching within 0.2 of WayPoint returns
                                // to Free; running out of time also returns to Free and heads
                                // straight for the enemy.
                                if (Time.time - LastPositionTime < 0.8f)
                                {
                                    // В течении этого времени герой должен найти новую точку
                                    if (Distance < 0.2f)
                                    {
                                        NavigationState = NavigationType.Free;
                                        SetTarget(EnemyTarget.ThisTransform.position);
                                        CurrentState = HeroState.Idle;
                                    }
                                    else
                                    {
                                        CurrentState = HeroState.Walk;
                                        SetTarget(WayPoint);
                                    }
                                }
                                else
                                {
                                    NavigationState = NavigationType.Free;
                                    CurrentState = HeroState.Walk;
                                    SetTarget(EnemyTarget.ThisTransform.position);
                                    LastPositionTime = Time.time;
                                }
                            }
                            else
                            {
                                NavigationState = NavigationType.Free;
                            }
                        }
                        else if (NavigationState == NavigationType.FindPath)
                        {
                            Distance = Vector3.Distance(ThisTransform.position, PathPoint);

                            float DistanceToObject = Vector3.Distance(ThisTransform.position, EnemyTarget.ThisTransform.position);
                            // Path following ends within 1 unit of PathPoint or within 3 units of
                            // the enemy.
                            if ((Distance < 1 || DistanceToObject < 3))
                            {
                                NavigationState = NavigationType.Free;
                                SetTarget(EnemyTarget.ThisTransform.position);
                                CurrentState = HeroState.Idle;
                            }
                        }

                        if (NavigationState == NavigationType.FindPath)
                        {
                            CurrentState = HeroState.Walk;
                            DoActifiedLogic = false;
                        }

                        // Any tick that does not end in firing makes the hero walk.
                        if (!DoActifiedLogic)
                        {
                            CurrentState = HeroState.Walk;
                        }

                        if (DoActifiedLogic && NavigationState != NavigationType.FindPath && NavigationState != NavigationType.FindPlace)
                        {
                            Vector3 ReservedPosition;
                            bool Contact = false;
                            // Asks BattleController whether this position is acceptable for firing
                            // at the target; a positive result means the hero must reposition.
                            int CheckState = BattleController.Instance.CheckThisPosition(ThisTransform.position, 
                                this.GetHashCode(), EnemyTarget.ThisTransform.position, out ReservedPosition, out Contact);

                            if (CheckState > 0)
                            {
                                if (NavigationState == NavigationType.FindPlace || NavigationState == NavigationType.FindPath)
                                {
                                    CheckState = 0;
                                }
                                // A hero that repositioned less than 0.8 s ago is allowed to fire
                                // instead of being sent off again.
                                if (Time.time - LastPositionTime < 0.8f)
                                {
                                    // В течении этого времени герой должен найти новую точку
                                    CheckState = 0;
                                }
                            }
                            if (CheckState >= 1)
                            {
                                LastMarkedPos = ThisTransform.position;
                                LastPositionTime = Time.time;
                                NavigationState = NavigationType.FindPlace;

                                CurrentState = HeroState.Walk;
                                // Попали на линию огня
                                // Теперь с шансом 50/50 : выбрать справа или слева точку доступную
                                int RandomPath = UnityEngine.Random.Range(0, 2);
                                Vector3 NewSearchTarget = Vector3.zero;
                                if (BattleController.ObstacleCount > 0)
                                {
                                }
                                else if (RandomPath == 0)
                                {
                                    NewSearchTarget = Vector3.Cross(Direction, UpVector);
                                    NewSearchTarget *= 0.7f;
                                    NewSearchTarget = NewSearchTarget + GlobalDirection.normalized;
                                }
                                else if (RandomPath == 1)
                                {
                                    NewSearchTarget = Vector3.Cross(Direction, DownVector);
                                    NewSearchTarget.Normalize();
                                    NewSearchTarget *= 0.7f;
                                    NewSearchTarget = NewSearchTarget + GlobalDirection.normalized;
                                }


                                if (NavigationState == NavigationType.FindPlace)
                                {
                                    target.x = ThisTransform.position.x + NewSearchTarget.x;
                                    target.y = 0;
                                    target.z = ThisTransform.position.z + NewSearchTarget.z;


                                    WayPoint = target;
                                    SetTarget(WayPoint);
                                }
                            }
                            else
                            {
                                // A ranged hero with no ammo left becomes a melee fighter with a
                                // reach of 1.5.
                                if (UsesAmmo && Ammo == 0)
                                {
                                    FireDistance = 1.5f;
                                    UsesAmmo = false;
                                    CloseFightMode = true;
                                }
                                if (UsesAmmo)
                                {
                                    if (Ammo > 0)
                                    {
                                        CurrentState = HeroState.Shoot;
                                        DoActifiedLogic = true;
                                        NavigationState = NavigationType.Free;
                                        Vector3 LocalTarget = EnemyTarget.ThisTransform.position;
                                        if (NegativeDirToSquad != Vector3.zero)
                                        {
                                            if (Vector3.Dot(ThisTransform.position, NegativeDirToSquad) > 0)
                                            {
                                                Vector3 temp = NegativeDirToSquad;
                                                temp = temp.normalized;
                                                LocalTarget = LocalTarget + temp;
                                            }
                                        }
                                        SetTarget(LocalTarget);
                                    }
                                }
                                else if (Ammo == 0)
                                {
                                    CurrentState = HeroState.Shoot;
                                    DoActifiedLogic = true;
                                    NavigationState = NavigationType.Free;
                                    Vector3 LocalTarget = EnemyTarget.ThisTransform.position;
                                    if (NegativeDirToSquad != Vector3.zero)
                                    {
                                        if (Vector3.Dot(ThisTransform.position, NegativeDirToSquad) > 0)
                                        {
                                            Vector3 temp = NegativeDirToSquad;
                                            temp = temp.normalized;
                                            LocalTarget = LocalTarget + temp;
                                        }
                                    }
                                    SetTarget(LocalTarget);
                                }

                                // Releases the previously marked cell, then marks the current one
                                // under this hero's hash code.
                                if (TargetCell.x > 0)
                                {
                                    BattleController.Instance.SetCellStateZero((int)TargetCell.x, (int)TargetCell.y, 0);
                                }

                                TargetCell = BattleController.Instance.SetCellState(ThisTransform.position, this.GetHashCode(), 1);
                                LastMarkedPos = ThisTransform.position;
                            }
                        }
                    }
                    else
                    {
                        // With no live target, the hero searches; if one is found it heads toward
                        // it, otherwise it idles.
                        SearchNewEnemy();

                        if (EnemyTarget != null)
                        {
                            NavigationState = NavigationType.Free;
 
                           Vector3 LocalTarget = EnemyTarget.ThisTransform.position;
                           if (NegativeDirToSquad != Vector3.zero)
                           {
                               if (Vector3.Dot(ThisTransform.position, NegativeDirToSquad) > 0)
                               {
                                   Vector3 temp = NegativeDirToSquad;
                                   temp = temp.normalized;
                                   LocalTarget = LocalTarget + temp;
                               }
                           }
                           SetTarget(LocalTarget);
                        }
                        else
                        {
                            NavigationState = NavigationType.Free;
                            CurrentState = HeroState.Idle;
                        }
                    }
                }
                else
                {
                    NavigationState = NavigationType.Free;
                    CurrentState = HeroState.Reload;
                }
            }
        }

        // A shot that is still awaiting reload becomes Reload instead.
        if ((CurrentState == HeroState.Shoot && NavigationState == NavigationType.Free) && wait_for_reload)
        {
            CurrentState = HeroState.Reload;
        }

        if (NavigationState == NavigationType.FindPlace && inDefence)
        {
            NavigationState = NavigationType.Free;
        }

        // Defensive heroes with ammo stand still rather than walk, and a pending reload takes
        // priority over walking.
        if (CurrentState == HeroState.Walk && NavigationState == NavigationType.Free)
        {
            if (CurrentState == HeroState.Walk && (inDefence && Ammo > 0))
            {
                CurrentState = HeroState.Idle;
            }
            if (wait_for_reload)
            {
                CurrentState = HeroState.Reload;
            }
        }

        // When the enemy team is gone, every hero idles regardless of the branches above.
        bool ActiveSearch = BattleController.Instance.CheckIfEnemyExists(TeamID);
        if (!ActiveSearch)
        {
            CurrentState = HeroState.Idle;
        }

        MakeAction();
    }
    
    /// <summary>
    /// Called when the enemy is closer than BlindDistance; it does nothing in this class.
    /// </summary>
    public virtual void EnemyIsInBlindZone()
    {

    }
    /// <summary>
    /// Same release-then-mark sequence that MakeDecision uses when the hero starts firing.
    /// </summary>
    public void WriteToCellGrid()
    {
        if (TargetCell.x > 0)
        {
            BattleController.Instance.SetCellStateZero((int)TargetCell.x, (int)TargetCell.y, 0);
        }

        TargetCell = BattleController.Instance.SetCellState(ThisTransform.position, this.GetHashCode(), 1);
    }

    public void ReadCellGrid()
    {

    }
    /// <summary>
    /// Team 1 targets team 2; any other team targets team 1. FindEnemy searches within the fire and
    /// blind distances, restricted to TargetSquad when one is set.
    /// </summary>
    public void SearchNewEnemy()
    {
        int EnemyID = 2;

        if (TeamID == 1)
        {
            EnemyID = 2;
        }
        else
        {
            EnemyID = 1;
        }

        bool RealShootTest = false;
        HeroAI TempHero = null;

        BattleController.Instance.FindEnemy(ThisTransform.position, FireDistance, BlindDistance, EnemyID, this, out TempHero, out RealShootTest, TargetSquad);

        // When the search reports a close-range attacker and no TargetSquad is assigned, that
        // enemy is turned to fight this hero; this hero's own target is left unchanged.
        if (RealShootTest && TempHero != null)
        {
            // Герой для ближнего боя и эта двинул на нас
            if (TargetSquad == null)
                TempHero.TakeCloseBattle(this);
        }
        else if (TempHero != null)
        {
            EnemyTarget = TempHero;
            TempHero.ShootedByHero = this;

            // The aim point is scattered by up to 1 unit in x and z around the enemy.
            Vector3 Nearby = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
            tempTarget = TempHero.ThisTransform.position;
            tempTarget.x += Nearby.x;
            tempTarget.z += Nearby.z;
            TargetPoint = tempTarget;
            HasEnemyTarget = true;
        }
        else
        {
            wait_for_reload = false;
            HasEnemyTarget = false;

            CurrentState = HeroState.Idle;
        }
    }
    /// <summary>
    /// Makes the given hero this one's target.
    /// </summary>
    public virtual void TakeCloseBattle(HeroAI closeEnemy)
    {
        EnemyTarget = closeEnemy;
    }
    /// <summary>
    /// Marks the hero dead, hands off the banner if it carries one, frees its grid cell when one is
    /// held and deactivates the object.
    /// </summary>
    public void Disappear()
    {
        IsDead = true;

        if (CarryingBanner)
        {
            MySquad.BannerCarrierDied();
        }
        if (EnemyTarget != null)
        {
            EnemyTarget.ShootedByHero = null;
        }

        if (TargetCell.x > 0)
        {
            BattleController.Instance.SetCellState(ThisTransform.position, this.GetHashCode(), 0);
        }
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps mirrored projections to the ones they mirror: 6 to 4, 7 to 3 and 8 to 2. For example, 7
    /// returns 3; projections 5 and below pass through unchanged.
    /// </summary>
    public int GetAnimProjection()
    {
        int proj = 0;

        if (Projection == 6)
        {
            proj = 4;
        }
        else if (Projection == 7)
        {
            proj = 3;
        }
        else if (Projection == 8)
        {
            proj = 2;
        }
        else
        {
            proj = Projection;
        }
        return proj;
    }

    /// <summary>
    /// Projection is recomputed on every call, but rotation and animation are re-applied only on
    /// the first call, a state change or a projection change.
    /// </summary>
    public void MakeAction()
    {
        Projection = BattleController.DefineProjection(GlobalDirection);

        if (CurrentState != PrevState || !Initialized || LastProjection != Projection)
        {
            Initialized = true;
            bool flip = false; 

            int proj = GetAnimProjection();
            // Mirrored projections use FlippedRotation, which turns the hero 180 degrees around y
            // and tilts it the opposite way to NormalRotation.
            if (Projection > 5)
            {
                flip = true;
            }

            Vector3 EulerVectorRot = Vector3.zero;
            if (!flip)
            {
                EulerVectorRot = NormalRotation;
            }
            else
            {
                EulerVectorRot = FlippedRotation;
            }
            ThisTransform.localEulerAngles = EulerVectorRot;
            if (Independent)
            {
                Character = AnimationCollection.getProjection(proj);
                AnimationCollection.SetActive(proj);
                Character.CurrentHero = this;
            }
            // The animation team index is 1 for team 1 and 0 for every other team.
            int Team = 0;
            if (TeamID == 1)
            {
                Team = 1;
            }

            Character.SetProjection(proj, UnitID, Team);
            ActionByState(proj);
        }
    }

    /// <summary>
    /// Plays the animation for CurrentState, then records the state and projection that MakeAction
    /// compares against. The shoot or kick sound plays once each time Shoot is entered, and
    /// entering Death removes the hero from its squad.
    /// </summary>
    public virtual void ActionByState(int AnimProjection)
    {
        if (CurrentState == HeroState.Idle)
        {
            Character.SetAnimState(AnimationState.Idle, AnimProjection, Independent);
        }
        else if (CurrentState == HeroState.Walk)
        {
            Character.SetAnimState(AnimationState.Walk, AnimProjection, Independent);
        }
        else if (CurrentState == HeroState.Shoot)
        {
            Character.SetAnimState(AnimationState.Shoot, AnimProjection, Independent);

            if (Ammo > 0)
            {
                BattleSoundManager.Instance.UnitSoundEffectRequest("Shoot", ThisTransform.position, UnitID);
            }
            else
            {
                BattleSoundManager.Instance.UnitSoundEffectRequest("Kick", ThisTransform.position, UnitID);
            }

        }
        else if (CurrentState == HeroState.Death)
        {
            Character.SetAnimState(AnimationState.Death, AnimProjection, Independent);
            MySquad.RemoveHero(this);
        }
        else if (CurrentState == HeroState.Reload)
        {
            if (!CustomReload)
            {
                Character.SetAnimState(AnimationState.Reload, AnimProjection, Independent);
            }
            else
            {
                CustomReloadAction(AnimProjection);
            }
        }
        else if (CurrentState == HeroState.NullReload)
        {
            Character.SetAnimState(AnimationState.Reload, AnimProjection, Independent);
        }

        PrevState = CurrentState;
        LastProjection = Projection;
        ActionInProgress = true;
    }

    /// <summary>
    /// Reload action used when CustomReload is set; it does nothing in this class.
    /// </summary>
    public virtual void CustomReloadAction(int AnimProjection)
    {
    }

    /// <summary>
    /// Slow multiplier set by SlowEffect and applied when Update recomputes Speed.
    /// </summary>
    float SpeedConditionCoof = 1f;

    Vector3 NormalRotation = new Vector3(60f, 0f, 0f);
    Vector3 FlippedRotation = new Vector3(300f, 180f, 0f);
    Vector3 UpVector = new Vector3(0f, 1f, 0f);
    Vector3 DownVector = new Vector3(0f, -1f, 0f);
    Vector3 moveVector = Vector3.zero;
    Vector3 target = Vector3.zero;
    Vector3 FirePos = Vector3.zero;
    Vector3 FireDirection = Vector3.zero;

    /// <summary>
    /// A Precent of 0.3 gives 70% speed for 1 s. Calling it again cancels the pending reset, so the
    /// latest slow replaces the earlier one and restarts the 1 s timer.
    /// </summary>
    public void SlowEffect(float Precent)
    {
        CancelInvoke("ResetConditionSpeed");

        SpeedConditionCoof = 1f - Precent;

        Invoke("ResetConditionSpeed", 1f);
    }
    public void ResetConditionSpeed()
    {
        SpeedConditionCoof = 1f;
    }

    /// <summary>
    /// Moves the hero straight toward TargetPoint on the XZ plane by Speed each physics step,
    /// leaving y unchanged. A defensive hero with ammo never moves, and FindPlace sidesteps are
    /// scaled by FightSpeedCoof.
    /// </summary>
    void FixedUpdate()
    {
        if (BattleController.Pause)
        {
            Character.SetTime(0);
            return;
        }

        if (CurrentState == HeroState.Walk)
        {

            if (!inDefence || Ammo == 0)
            {
                moveVector.x = TargetPoint.x - ThisTransform.position.x;
                moveVector.y = 0;
                moveVector.z = TargetPoint.z - ThisTransform.position.z;
                moveVector = moveVector.normalized;
                moveVector = moveVector.normalized;
                Direction = moveVector.normalized;

                TempPos = ThisTransform.position;
                if (NavigationState == NavigationType.FindPlace)
                {
                    TempPos.z += moveVector.z * Speed * FightSpeedCoof;
                    TempPos.x += moveVector.x * Speed * FightSpeedCoof;
                }
                else
                {
                    TempPos.z += moveVector.z * Speed;
                    TempPos.x += moveVector.x * Speed;
                }
                ThisTransform.position = TempPos;
            }
        }
    }

    /// <summary>
    /// Only deactivates the object; it is not destroyed.
    /// </summary>
    public void LateDestroy()
    {
        this.gameObject.SetActive(false);
    }
}
