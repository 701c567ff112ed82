/*
 * Runs the battle screen: touch input, squad placement before the fight, reinforcements during it,
 * spell casting, the set-target mode and the team HP bars, reached by other scripts through the
 * static Instance. A card press (PressSquad) starts placement. FixedUpdate then follows the
 * pointer over RaycastPlane, tests the footprint CheckPoints against the green zone and existing
 * squads, and sets AllowPlaceSquad, which Update reads on release to create the squad and its
 * ground rect. After StartBattle, a short tap spends army points on a reinforcement spawned behind
 * BaseSpawnPos, casts a chosen spell, or picks an ally and an enemy squad for a forced target.
 * Private flags (SquadChoosen, SpellChoosen, CastSpell, touchState, BattleStarted,
 * YieldFixedUpdate) carry state between Update, FixedUpdate and the button handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BattleInterface : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened BattleInterface; the methods
    /// here and the callers elsewhere go through it.
    /// </summary>
    public static BattleInterface Instance;
    static public Vector3 BaseRotation = new Vector3(0, 35, 0);


    /// <summary>
    /// Replaces the army points with TotalAmount minus AlreadyInUseAmount, so 100 and 30 leave 70
    /// whatever the balance was before, then refreshes the unit panel and the counter.
    /// </summary>
    public void SetCommandPointsAmount(int TotalAmount, int AlreadyInUseAmount)
    {
        BattleController.Instance.ArmyPoints = TotalAmount;
        BattleController.Instance.ArmyPoints = BattleController.Instance.ArmyPoints - AlreadyInUseAmount;
        UpdateUI();
    }

    public GameObject DragImage;                             //Image we're moving with us when placing unit
    public GameObject PlacementImage;                        //Small sprites on the ground, that shows do we need to hide some image for the player

    public Camera BattleCamera;
    public GameObject SquadRectPrefab;

    //Squad
    public GameObject SquadRoot;
    /// <summary>
    /// Update appends one rect for each squad placed by a tap; this class only ever adds to the
    /// list.
    /// </summary>
    public List<GameObject> SquadRects = new List<GameObject>();


    /// <summary>
    /// FixedUpdate puts the green sprite on PlacementImage when AllowPlaceSquad is set and the red
    /// one when it is not.
    /// </summary>
    public Sprite PlaceAreaRed, PlaceAreaGreen;
    /// <summary>
    /// Unit type ID taken from the last PressSquad; while it is 0, taps place nothing and
    /// SpawnReinforcement does nothing. StartBattle sets it back to 0.
    /// </summary>
    public int SquadSelected = 0;
    /// <summary>
    /// Same ID as SquadSelected, but it is kept after StartBattle; it keys the ArmyController
    /// counters and the unit panel card.
    /// </summary>
    public int CurrentUnitID = 0;
    public GameObject EditorZone;
    /// <summary>
    /// Ground point under the pointer, written by FixedUpdate while a card is dragged; Update
    /// spawns the placed squad and its rect here.
    /// </summary>
    private Vector3 InitPosition = Vector3.zero;
    /// <summary>
    /// Player zone centre captured in Start; every reinforcement spawn point is measured from it.
    /// </summary>
    private Vector3 BaseSpawnPos;
    /// <summary>
    /// Start replaces this with the squad rect sprite's world bounds and then moves the z extent
    /// into y.
    /// </summary>
    private Vector3 CheckSize = new Vector3(2.6f, 1, 2.13f);
    public RectTransform ActiveUnit;
    private bool Shifted = false;
    private float LastShiftedX = 0;
    private Vector3 LastShiftedPos = Vector3.zero;
    /// <summary>
    /// Footprint sample points. FixedUpdate casts straight down from each one, 5 units up, and all
    /// of them must land on GreenZoneCollider and none may pass over a squad collider.
    /// </summary>
    public List<Transform> CheckPoints = new List<Transform>();
    /// <summary>
    /// FixedUpdate and TestCharacter raycast only against this object's collider, so the drag
    /// position ignores every other surface.
    /// </summary>
    public GameObject RaycastPlane;
    /// <summary>
    /// Placement is allowed only when every CheckPoint ray hits this collider.
    /// </summary>
    public BoxCollider GreenZoneCollider;
    public GameObject InitialInterface;
    public bool SquadTargeted;
    //UI FX
    [Header("UI FX")]
    public RectTransform ReinforcementIcon;
    /// <summary>
    /// ClickEffect moves this to the ground point of each tap and replays its Fade state from the
    /// beginning.
    /// </summary>
    public Animator TapIndicator;
    /// <summary>
    /// Unit vector from the main camera to the army points counter, set once in Start by
    /// SetGlobalCanvasFrowardDirection.
    /// </summary>
    public Vector3 ForwardDir;
    public Transform UI_CanvasTransform;
    /// <summary>
    /// BattleCameraRout sets this true on entry and false when it runs to its end; this class only
    /// writes it.
    /// </summary>
    public bool IgnoreInput;

    public Image SetTargetButtonIcon;
    public SetTargetButton setTargetButton;

    public Image ReinforcementModeButtonImage;



    /// <summary>
    /// SwitchReinforcementMode flips between the two values; this class only stores the choice.
    /// </summary>
    public enum ReinforcementModes
    {
        Optimal     = 0,
        Rush        = 1
    }

    public ReinforcementModes reinforcementMode = ReinforcementModes.Optimal;

    /// <summary>
    /// Used only by the spell-button raycast in TryCastButton; the other ground casts hit every
    /// layer.
    /// </summary>
    public LayerMask HitMask;

    private GameObject LastSquadRect;

    /// <summary>
    /// Registers the singleton and sets IsoRotation to 60 degrees about X. Both happen in Awake,
    /// before any Start runs, so other scripts can use them from their own Start. The shared
    /// StaticContent is hidden if one exists.
    /// </summary>
    void Awake()
    {
        Instance = this;

        IsoRotation = Quaternion.Euler(new Vector3(60, 0, 0));
        if (StaticContent.Instance != null)
        {
            StaticContent.Instance.Hide();
        }
    }

    /// <summary>
    /// Redraws the unit panel and then the points counter; every point change in this class ends
    /// with this call.
    /// </summary>
    public void UpdateUI()
    {
        unitPanel.UpdatePanel();
        UpdatePointsUI();
    }

    /// <summary>
    /// Shows BattleController's current army points; concatenating with an empty string converts
    /// the int to text.
    /// </summary>
    public void UpdatePointsUI()
    {
        int AmountToShow = BattleController.Instance.GetArmyPoints();
        ArmyPointsCounter.text = "" + AmountToShow;
    }

    /// <summary>
    /// Reads the PlayerZone, BattleController, MainController and OnlineBuffer singletons, so those
    /// must already exist when the scene starts.
    /// </summary>
    void Start()
    {
        // SpawnReinforcement and SpawnFakeReinforcement measure spawn points from this stored
        // centre, so later moves of the zone rect do not change them.
        BaseSpawnPos = PlayerZone.Instance.ZoneRect.transform.position;
        // Uses the rect sprite's world bounds; y is then overwritten with the z extent, leaving
        // the flat footprint's depth in the second component.
        CheckSize = SquadRectPrefab.GetComponent<SpriteRenderer>().bounds.size;
        CheckSize.y = CheckSize.z;
        MaxArmyPoints = BattleController.Instance.GetArmyPoints();
        UpdatePointsUI();

        // Lays the placement marker flat with 90 degrees about X and turns it by the zone's
        // RotationZ, the same rotation Update gives each squad rect.
        PlacementImage.transform.rotation = Quaternion.Euler(new Vector3(90, PlayerZone.Instance.RotationZ, 0));

        // Loads the enemy team's HP and sizes its bar. Both HP texts are rewritten, the player's
        // with whatever MyCurrentHP holds at that moment. Returns at once in editor map mode.
        UpdatePlayersHP(2);
        // Centres the main camera on the zone before the intro sweep starts from there.
        SetCameraPosition(PlayerZone.Instance.ZoneRect.transform.position);

        // Outside the map editor, the intro camera tour and the name labels are set up.
        if (MainController.Instance.MapMode != MainController.MapModes.Editor)
        {
            if (!TutorialEngine.InProgress)
            {
                // Enemy showcase with a 20 unit height offset after a 1 second delay; tutorials
                // skip it, so input is not blocked by it there.
                StartCoroutine(BattleCameraRout(20, 1, true));
            }

            Player1Name.text = "" + Player._Name;

            // Only the PVP, ClanWar and Raid battle types show the opponent's own name and both
            // player icons; every other type uses the localized enemy label.
            if (MainController.CurrentBattleType == BattleType.PVP || MainController.CurrentBattleType == BattleType.ClanWar || MainController.CurrentBattleType == BattleType.Raid)
            {
                Player2Name.text = "" + OnlineBuffer.Instance.CurrentEnemy.GetName();
                PlayerIcon.SetActive(true);
                EnemyIcon.SetActive(true);
            }
            else
            {
                Player2Name.text = TextController.Instance.getText("Label_Enemy");
            }
        }
        GetWorldPosOfUI(ArmyPointsCounter.rectTransform);
        // Must run after the canvas layout exists, because it reads the counter's world position
        // relative to the main camera.
        SetGlobalCanvasFrowardDirection();

        if (TutorialEngine.InProgress)
        {
            TutorialEngine.Instance.SetMainCamera(BattleCamera);

            // At tutorial step 110 the army points panel receives the tutorial mask after 0.2
            // seconds, through Invoke by method name.
            if (TutorialEngine.Instance.CurrentStepID == 110)
            {
                Invoke("SetTutorMaskToArmyPoints", 0.2f);
            }
        }

        // Starts with the start button greyed unless units are already on the field.
        if (StartButton != null)
        {
            CheckIfHasArmy();
        }

        // The set-target button starts grey; StartBattle brightens it unless a tutorial or map 1_2
        // is running.
        if(SetTargetButtonIcon != null)
        {
            SetTargetButtonIcon.color = Color.gray;
        }
    }

    /// <summary>
    /// Called only by name through Invoke in Start, so renaming it stops the tutorial mask without
    /// a compile error.
    /// </summary>
    void SetTutorMaskToArmyPoints()
    {
        TutorialEngine.Instance.SetMask(armyPointsPanel);
    }

    /// <summary>
    /// Freezes game time while the help window is open; SpawnHelpArmy restores a time scale of 1.
    /// </summary>
    public void ShowHelpWindow()
    {
        Time.timeScale = 0;
        HelpArmyWindow.SetActive(true);
    }

    /// <summary>
    /// Places seven squads around the player zone: three of type 4 in a row 3.5 units apart, two of
    /// type 3 set 2.5 units back, and two of type 19 at the flanks 4.5 units out and 1 back. No
    /// army points are subtracted and no counters are touched.
    /// </summary>
    public void SpawnHelpArmy()
    {
        Time.timeScale = 1;
        HelpArmyWindow.SetActive(false);

        SpawnFakeReinforcement(4, new Vector3(-3.5f, 0, 0));
        SpawnFakeReinforcement(4, new Vector3(0, 0, 0));
        SpawnFakeReinforcement(4, new Vector3(3.5f,0 , 0));

        SpawnFakeReinforcement(3, new Vector3(-1.75f, 0, -2.5f));
        SpawnFakeReinforcement(3, new Vector3(1.75f, 0, -2.5f));

        SpawnFakeReinforcement(19, new Vector3(4.5f, 0, -1));
        SpawnFakeReinforcement(19, new Vector3(-4.5f, 0, -1));
    }

    /// <summary>
    /// Kept from SpellUsed; Update uses it to decide whether a tap casts on the ground or must hit
    /// a squad banner button.
    /// </summary>
    private bool isSquadSpell;

    /// <summary>
    /// Only arms spell mode. CastSpell is raised later by Update, on a release that reaches its
    /// fallback branch, so casting takes a further tap. The SquadTargeted parameter hides the field
    /// of the same name, which this method leaves as it is.
    /// </summary>
    public void SpellUsed(int ID, bool SquadTargeted)
    {
        SpellChoosen = true;
        CurrentSpellID = ID;
        isSquadSpell = SquadTargeted;

        if (SquadTargeted)
        {
            EnableSquadButtons(ID);
        }
        else
        {
            DisableSquadButtons();
        }

        UISound.PlaySoundData.Invoke(spellPress);
    }

    /// <summary>
    /// Turns each player banner into a button for spell ID; squads without a banner are passed
    /// over.
    /// </summary>
    public void EnableSquadButtons(int ID)
    {
        foreach (Squad squad in BattleController.Instance.MySquads)
        {
            if (squad.Banner != null)
            {
                squad.Banner.SwitchToButtonMode(ID);
            }
        }
    }

    /// <summary>
    /// Puts each existing player banner back into plain banner mode; squads without a banner are
    /// passed over.
    /// </summary>
    public void DisableSquadButtons()
    {
        foreach (Squad squad in BattleController.Instance.MySquads)
        {
            if (squad.Banner != null)
            {
                squad.Banner.SwitchToBannerMode();
            }
        }
    }

    public RectTransform Canvas;
    public GameObject HelpArmyWindow;

    /// <summary>
    /// Coroutine with two paths. Without the showcase it lifts the camera OffsetAmount above its
    /// height and eases it back down. With the showcase it visits enemy squads in comparer order
    /// and ends over the player zone.
    /// </summary>
    public IEnumerator BattleCameraRout(float OffsetAmount, float preDelay, bool EnemyShowcase)
    {
        IgnoreInput = true;

        if (!EnemyShowcase)
        {
            yield return new WaitForSeconds(preDelay);
            Transform CameraTransform = BattleCamera.transform;
            Vector3 Init = CameraTransform.position;
            Vector3 Target = CameraTransform.position;
            Init.y = Init.y + OffsetAmount;
            CameraTransform.position = Init;
            while (Vector3.Distance(CameraTransform.position, Target) > 0.1f)
            {
                Vector3 pos = CameraTransform.position;

                // Each frame covers Time.deltaTime*2 of the remaining height, so the descent slows
                // as it nears the target. At 60 fps that is about 3.3 percent per frame, and the
                // loop stops within 0.1 units.
                float LerpedY = Mathf.Lerp(pos.y, Target.y, Time.deltaTime * 2);

                pos.y = LerpedY;
                CameraTransform.position = pos;
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Sorted as a copy, so BattleController.EnemySquads keeps its own order.
            List<Squad> EnemySortedByDistance = new List<Squad>();
            foreach (Squad squad in BattleController.Instance.EnemySquads)
            {
                EnemySortedByDistance.Add(squad);
            }
            
            // The tour order is whatever SquadDistanceComparer gives; index 0 is the first stop
            // and the reference for the later distance checks.
            SquadDistanceComparer comparer = new SquadDistanceComparer();

            EnemySortedByDistance.Sort(comparer);

            // With no enemy squads the coroutine logs a warning and ends here, before the delay
            // and before any camera move.
            if(EnemySortedByDistance.Count == 0)
            {
                LogController.Log("Can't find units for camera", LogController.LogType.Warning);
                yield break;
            }

            yield return new WaitForSeconds(preDelay);
            Transform CameraTransform = BattleCamera.transform;
            //Initial state (close to enemies)

            Vector3 EnemyPos = EnemySortedByDistance[0].transform.position;

            // Starts above the first enemy at the camera's current height, 6 units toward -z from
            // it.
            Vector3 CamPos = EnemyPos;
            CamPos.y = CameraTransform.position.y;
            CamPos.z -= 6;

            CameraTransform.position = CamPos;

            Vector3 Init = CameraTransform.position;

            Vector3 Target = CameraTransform.position;

            // Target keeps the height from before the lift, so the tween below both pans and
            // descends by OffsetAmount.
            Init.y = Init.y + OffsetAmount;
            CameraTransform.position = Init;

            // Uses the squad's InitialPos rather than its current transform, still shifted 6 units
            // toward -z.
            Target.x = EnemySortedByDistance[0].InitialPos.x;
            Target.z = EnemySortedByDistance[0].InitialPos.z;
            Target.z -= 6;

            var InitTargetPos = CameraTransform.position;

            float DistanceCoof = Vector3.Distance(CameraTransform.position, EnemySortedByDistance[0].transform.position);
            DistanceCoof *= 0.05f;

            // MoveTransform only queues a tween and returns at once. The fixed 1.8 second wait is
            // what lets this 1.3 second move finish before the next stop.
            MoveTransform(CameraTransform, Target, GoEaseType.SineOut, 1.3f);
            yield return new WaitForSeconds(1.8f);
            if(EnemySortedByDistance.Count > 1)
            {
                // Only the first squad's reference point carries the 6 unit -z shift; later stops
                // store the squad's position unshifted.
                Vector3 lastEnemyPos = EnemySortedByDistance[0].transform.position;
                lastEnemyPos.z -= 6;

                for (int i = 1; i < EnemySortedByDistance.Count; i++)
                {
                    // A squad more than 15 units from the last stop gets its own 1 second flight
                    // and 1.5 second wait, while one 10 units away is left out of the tour. A last
                    // stop at exactly the origin also counts as far.
                    if(Vector3.Distance(lastEnemyPos, EnemySortedByDistance[i].transform.position) > 15 || lastEnemyPos == Vector3.zero)
                    {
                        Target.x = EnemySortedByDistance[i].InitialPos.x;
                        Target.z = EnemySortedByDistance[i].InitialPos.z;
                        Target.z -= 6;

                        DistanceCoof = Vector3.Distance(CameraTransform.position, EnemySortedByDistance[i].transform.position);
                        DistanceCoof *= 0.05f;
                        //Go to enemy afterwards
                        MoveTransform(CameraTransform, Target, GoEaseType.SineOut, 1f);
                        yield return new WaitForSeconds(1.5f);
                        lastEnemyPos = EnemySortedByDistance[i].transform.position;
                    }
                }
            }

            //Go back to us
            Target.x = PlayerZone.Instance.ZoneRect.transform.position.x;
            // Same 6 unit -z offset as the enemy stops, measured from the zone rect's current
            // position.
            Target.z = PlayerZone.Instance.ZoneRect.transform.position.z;
            Target.z -= 6;
            // IgnoreInput is cleared right after this tween is queued, while the camera is still
            // moving.
            MoveTransform(CameraTransform, Target, GoEaseType.SineOut, 1);
        }

        IgnoreInput = false;
    }

    /// <summary>
    /// Builds a Go tween that moves Object to Target over Duration seconds with the given ease and
    /// registers it. The method returns before any movement happens.
    /// </summary>
    public void MoveTransform(Transform Object, Vector3 Target, GoEaseType AnimType, float Duration)
    {
        PositionTweenProperty PositionProperty = new PositionTweenProperty(Target, false, true);
        GoTweenConfig configObj = new GoTweenConfig();
        configObj.addTweenProperty(PositionProperty);
        configObj.setEaseType(AnimType);

        GoTween tweenObj = new GoTween(Object, Duration, configObj);
        Go.addTween(tweenObj);
    }

    /// <summary>
    /// Moves the main camera, which need not be BattleCamera, over pos in x and 10 units toward -z
    /// from it, keeping its height.
    /// </summary>
    public void SetCameraPosition(Vector3 pos)
    {
        Vector3 CameraTransform = Camera.main.transform.position;

        CameraTransform.x = pos.x;
        CameraTransform.z = pos.z - 10f;

        Camera.main.transform.position = CameraTransform;
    }

    /// <summary>
    /// Second stage of spell mode. SpellUsed sets SpellChoosen, Update then raises this on a later
    /// release, and a tap casts only with both flags set.
    /// </summary>
    private bool CastSpell = false;
    public int CurrentSpellID = 0;

    /// <summary>
    /// Casts at the ground point under the current pointer, which is the origin when the ray hits
    /// nothing, and then clears both spell flags.
    /// </summary>
    public void SpellCasted(int ID)
    {
        Vector3 TargetPos = InputToWorldPos();

        SpellController.Instance.SpellCasted(ID, TargetPos);
        CastSpell = false;
        SpellChoosen = false;
    }

    /// <summary>
    /// Raycasts the pointer against HitMask. Any hit counts as handled, returns true and clears
    /// spell mode. A miss restores every banner and returns false, so Update can reset the matching
    /// spell button.
    /// </summary>
    public bool TryCastButton()
    {
        Vector3 InputPosition = Input.mousePosition;

        Collider col = new Collider();

        Vector3 TargetPos = CastFromScreenToGround(InputPosition, HitMask, out col);

        CastSpell = false;
        SpellChoosen = false;

        if (col != null)
        {
            // Only a layer 4 collider is treated as a banner button; it must carry a BannerButton
            // component, and the banners are restored before it is pressed.
            if (col.gameObject.layer == 4)
            {
                DisableSquadButtons();
                col.GetComponent<BannerButton>().ButtonPressed();
            }
            return true;
        }
        else
        {
            DisableSquadButtons();
            CastSpell = false;
            SpellChoosen = false;
            return false;
        }
    }

    /// <summary>
    /// Time of the last touch press. A release less than 0.2 seconds later counts as a tap, and a
    /// tap release moves this time forward.
    /// </summary>
    private float lastTouchPresTime = 0;
    /// <summary>
    /// touchMode comes only from the first touch's Began and Ended phases. With no touches it stays
    /// 0, and only the Escape handling runs. The later branches are checked in order, and the first
    /// that matches handles the release.
    /// </summary>
    void Update()
    {
        ESCButton();

        int touchMode = 0;   //1 - Pressed; //2 - Umpressed

        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                touchMode = 1;
            }
            if (touch.phase == TouchPhase.Ended)
            {
                touchMode = 2;
            }
        }

        if (touchMode == 1)
        {
            lastTouchPresTime = Time.time;
        }

        // Plays the tap marker for any short tap, even when no squad, spell or target mode is
        // active.
        if (touchMode == 2 && (Time.time - lastTouchPresTime) < 0.2f)
        {
            lastTouchPresTime = Time.time;
            ClickEffect(GetTouchPosition());
        }


        // Everything below needs an active squad card, a chosen spell or set-target mode.
        if (!SquadChoosen && !SpellChoosen && !SetTargetMode)
        {
            return;
        }

        if (touchMode == 2)
        {
            // Press and release times feed the 0.2 second tap test used for placement and
            // reinforcements; longer presses count as drags and are ignored.
            EndDragTime = Time.time;
        }

        if (touchMode == 1)
        {
            StartDragTime = Time.time;
        }

        if (touchMode > 0)
        {
            // Ignores touches within 0.05 seconds of PressSquad, so the card press is not read as
            // a map tap.
            if (Time.time - ButtonPressTime < 0.05f)
            {
                return;
            }

            if (touchMode == 2)
            {
                if ((Time.time - lastTouchPresTime) < 0.2f)
                {
                    ClickEffect(GetTouchPosition());
                }

                // Set only by an earlier release, so the tap that armed the spell cannot also cast
                // it.
                if (CastSpell)
                {
                    // Casting goes ahead only when the EventSystem has no selected UI object.
                    if (EventSystem.current.currentSelectedGameObject == null)
                    {
                        if (!isSquadSpell)
                        {
                            if ((Time.time - lastTouchPresTime) < 0.2f)
                            {
                                SpellCasted(CurrentSpellID);
                            }
                        }
                        else
                        {
                            if ((Time.time - lastTouchPresTime) < 0.2f)
                            {
                                // A squad spell tapped away from every HitMask collider resets the
                                // spell button whose ID matches the current spell.
                                if (!TryCastButton())
                                {
                                    foreach (var spellButton in SpellController.Instance.SpellButtons)
                                    {
                                        if (spellButton.ID == CurrentSpellID)
                                        {
                                            spellButton.Reset();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (EventSystem.current.currentSelectedGameObject.tag != "Finish")
                    {
                        // Selecting any UI object not tagged Finish cancels spell mode and
                        // switches the banner of each non-null player squad back to banner mode.
                        SpellChoosen = false;
                        CastSpell = false;

                        foreach (Squad squad in BattleController.Instance.MySquads)
                        {
                            if (squad != null)
                            {
                                squad.Banner.SwitchToBannerMode();
                            }
                        }
                    }
                }

                // Pre-battle placement needs all of these: a green footprint from FixedUpdate, a
                // selected card, no selected UI object, the building tutorial passing raycasts, a
                // short tap, and no placement since the last FixedUpdate.
                if (AllowPlaceSquad && SquadSelected > 0 && !BattleStarted)
                {
                    if (EventSystem.current.currentSelectedGameObject == null 
                        && BuildingTutorial.THIS.Get.IsPassRaycasts
                        && ((EndDragTime - StartDragTime) < 0.2f && !YieldFixedUpdate))
                    {
                        ClickEffect(GetTouchPosition());
                       
                        // Only city capture battles outside the editor require the player to still
                        // hold a squad of this unit type in ArmyController; other battle types
                        // skip the count.
                        if (ArmyController.Instance.GetSquadCount(CurrentUnitID) > 0 || MainController.Instance.MapMode == MainController.MapModes.Editor || MainController.CurrentBattleType != BattleType.CityCapture)
                        {
                            // Raid map mode spends one counter for this unit type, except in the
                            // PVP, ClanWar, Raid and Quest battle types.
                            if (MainController.Instance.MapMode == MainController.MapModes.Raid
                                && MainController.CurrentBattleType != BattleType.PVP
                                && MainController.CurrentBattleType != BattleType.ClanWar
                                && MainController.CurrentBattleType != BattleType.Raid
                                && MainController.CurrentBattleType != BattleType.Quest
                                )
                            {
                                ArmyController.Instance.RemoveCounter(CurrentUnitID, false);
                            }
                            touchState = 2;
                            DragImage.SetActive(false);
                            // The placed squad gets Vector3.zero as its target and is not flagged
                            // as a reinforcement.
                            CreateSquad(InitPosition, SquadSelected, Vector3.zero, false);


                            BattleController.Instance.SubstractArmyPoints(SquadCost);
                            UpdateUI();

                            // The card stays active only while the panel still reports enough
                            // points for another squad of this type.
                            if (!unitPanel.HasPointsForCurrentSquad(CurrentUnitID))
                            {
                                SquadChoosen = false;
                            }

                            //SquadCreation
                            GameObject CurRect = Instantiate(SquadRectPrefab, InitPosition, SquadRectPrefab.transform.rotation);
                            // Relies on CreateSquad having appended the new squad as the last
                            // MySquads entry before it returns.
                            CurRect.GetComponent<SquadRectComponent>().SquadReference = BattleController.Instance.MySquads[BattleController.Instance.MySquads.Count - 1];
                            CurRect.transform.SetParent(BattleController.Instance.ArmyRoot.transform);
                            // Same flat 90 degree X rotation and zone RotationZ as PlacementImage,
                            // so the rect lines up with the marker the player saw.
                            CurRect.transform.rotation = Quaternion.Euler(new Vector3(90, PlayerZone.Instance.RotationZ, 0));
                            SquadRects.Add(CurRect);

                            UpdatePlayersHP(1);

                            if (EditDefenceController.Instance != null)
                            {
                                EditDefenceController.Instance.DefenceChange();
                            }

                            CheckIfHasArmy();

                            // Blocks a second placement until the next FixedUpdate clears the flag
                            // and checks the footprint again at the current pointer.
                            YieldFixedUpdate = true;
                        }
                    }
                }

                else if (BattleStarted && SquadChoosen)
                {
                    // During the battle, a short tap with a chosen card spawns a reinforcement
                    // when the points cover SquadCost, the unit count or battle type allows it,
                    // and both CheckIfEnemyExists(1) and CheckIfEnemyExists(2) hold.
                    if (EventSystem.current.currentSelectedGameObject == null)
                    {
                        if ((EndDragTime - StartDragTime) < 0.2f)
                        {
                            ClickEffect(GetTouchPosition());
                            
                            if (SquadCost <= BattleController.Instance.GetArmyPoints())
                            {
                                if (ArmyController.Instance.GetSquadCount(CurrentUnitID) > 0 || MainController.CurrentBattleType != BattleType.CityCapture)
                                {
                                    if (BattleController.Instance.CheckIfEnemyExists(1) == true && BattleController.Instance.CheckIfEnemyExists(2) == true && SquadSelected > 0)
                                    {
                                        SpawnReinforcement();
                                    }
                                    // The card is released after this tap even when no spawn
                                    // happened because SquadSelected was 0 or CheckIfEnemyExists
                                    // failed.
                                    SquadChoosen = false;

                                    if (PreviousButtonImage != null)
                                    {
                                        PreviousButtonImage.GetComponent<Image>().color = Color.white;
                                    }
                                    UpdateUI();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (PreviousButtonImage != null)
                        {
                            PreviousButtonImage.GetComponent<Image>().color = Color.white;
                        }
                        UpdateUI();
                    }
                }

                else
                {
                    // A short tap in armed set-target mode handles every squad collider along the
                    // ray, in hit order. A team 1 squad becomes the ally. Another team's squad
                    // becomes the enemy only once an ally exists. A new pick replaces the old one
                    // and moves the highlight.
                    if (castSetTarget && (Time.time - lastTouchPresTime) < 0.2f)
                    {
                        var inputPos = GetTouchPosition();

                        Ray ray = Camera.main.ScreenPointToRay(inputPos);
                        RaycastHit hit = new RaycastHit(); //Raycast success 
                        RaycastHit[] hits;
                        // Casts up to 100 units with no layer mask, so squad colliders behind
                        // other objects are still found.
                        hits = Physics.RaycastAll(ray, 100f);

                        Vector3 TargetPos = Vector3.zero;

                        for (int i = 0; i < hits.Length; i++)
                        {
                            if (hits[i].collider != null && hits[i].collider.tag == "squad")
                            {
                                var squadPart = hits[i].collider.GetComponent<SquadTriggerPart>();
                                var squad = squadPart.squad;

                                if (squadPart.squad.Team == 1)
                                {
                                    if (SetTargetAlly != null)
                                    {
                                        for (int j = 0; j < SetTargetAlly.HeroList.Count; j++)
                                        {
                                            SetTargetAlly.HeroList[j].ResetHighlight();
                                        }
                                    }

                                    SetTargetAlly = squadPart.squad;

                                    for (int j = 0; j < squad.HeroList.Count; j++)
                                    {
                                        squad.HeroList[j].Highlight();
                                    }
                                }
                                else
                                {
                                    if (SetTargetAlly != null)
                                    {
                                        if (SetTargetEnemy != null)
                                        {
                                            for (int j = 0; j < SetTargetEnemy.HeroList.Count; j++)
                                            {
                                                SetTargetEnemy.HeroList[j].ResetHighlight();
                                            }
                                        }

                                        SetTargetEnemy = squadPart.squad;

                                        for (int j = 0; j < squad.HeroList.Count; j++)
                                        {
                                            squad.HeroList[j].Highlight();
                                        }
                                    }
                                }
                                // Restarts the SetTarget banner animation on all player banners,
                                // and on enemy banners once an ally is set.
                                for (int j = 0; j < BattleController.Instance.MySquads.Count; j++)
                                {
                                    BattleController.Instance.MySquads[j].Banner.animator.Play("Banner-SetTarget", 0, 0);
                                }

                                if (SetTargetAlly != null)
                                {
                                    for (int j = 0; j < BattleController.Instance.EnemySquads.Count; j++)
                                    {
                                        BattleController.Instance.EnemySquads[j].Banner.animator.Play("Banner-SetTarget", 0, 0);
                                    }
                                }
                            }
                        }

                        // Chosen squads play the Active variant, started after the loop so it
                        // overrides the plain SetTarget animation.
                        if (SetTargetEnemy != null)
                        {
                            SetTargetEnemy.Banner.animator.Play("Banner-SetTarget-Active", 0, 0);
                        }
                        if (SetTargetAlly != null)
                        {
                            SetTargetAlly.Banner.animator.Play("Banner-SetTarget-Active", 0, 0);
                        }


                        // The line runs between the two banner renderers, 0.25 units below each.
                        if (SetTargetEnemy != null && SetTargetAlly != null)
                        {
                            ConnectingLine.gameObject.SetActive(true);
                            ConnectingLine.SetPosition(0, SetTargetAlly.Banner.BannerRenderer.transform.position - Vector3.up * 0.25f);
                            ConnectingLine.SetPosition(1, SetTargetEnemy.Banner.BannerRenderer.transform.position - Vector3.up * 0.25f);

                            // The icon turns white only when both picks exist, the same condition
                            // ConfirmSetTarget requires.
                            SetTargetButtonIcon.color = Color.white;
                        }
                        else
                        {
                            ConnectingLine.gameObject.SetActive(false);
                            SetTargetButtonIcon.color = Color.gray;
                        }
                    }

                    // Reached by any release not handled by a branch above; arming CastSpell here
                    // makes the following tap cast.
                    if (SpellChoosen)
                    {
                        CastSpell = true;
                    }

                    // The first release in set-target mode only arms castSetTarget and greys the
                    // map material; picks start with the next tap.
                    if (SetTargetMode)
                    {
                        castSetTarget = true;
                        BattleController.Instance.MapMaterial.color = Color.gray;
                    }
                }
            }

            // Before the battle, any press or release with a card selected shows the drag image
            // and marker and sets touchState 1, which FixedUpdate needs to track the drag. A
            // placement leaves touchState 2, and it is reset to 0 at the end of the same frame.
            if (touchState == 0 || touchMode == 1)
            {
                if (SquadSelected > 0 && !BattleStarted)
                {
                    touchState = 1;
                    DragImage.SetActive(true);
                    PlacementImage.SetActive(true);
                }
            }
            if (touchState == 2)
            {
                touchState = 0;
            }
        }
    }

    /// <summary>
    /// Stops a held Escape from toggling pause more than once; the key-up check clears it.
    /// </summary>
    bool isEscapeBlock = false;
    /// <summary>
    /// Escape does nothing while a tutorial is active. In editor map mode it saves and leaves
    /// through CloseEditorBattle. Otherwise it toggles pause by the current time scale.
    /// </summary>
    void ESCButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isEscapeBlock)
        {
            if (!TutorialEngine.Instance.IsTutorActiveNow())
            {
                isEscapeBlock = true;

                if (MainController.Instance.MapMode == MainController.MapModes.Editor)
                {
                    CloseEditorBattle();
                    return;
                }
                else
                {
                    if (Time.timeScale == 0)
                    {
                        Resume();
                    }
                    else
                    {
                        Pause();
                    }
                }
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            isEscapeBlock = false;
        }
    }

    /// <summary>
    /// Raised by a placement tap in Update and cleared at the end of every FixedUpdate.
    /// </summary>
    private bool YieldFixedUpdate;

    #region TutorialStuff
    /// <summary>
    /// Before the battle, shows the start button plain when units are on the field and greyed
    /// otherwise; after the battle starts it changes nothing.
    /// </summary>
    public void CheckIfHasArmy()
    {
        if (StartButton != null && !BattleController.Instance.BattleStarted)
        {
            if (BattleController.Instance.HaveUnitsOnField())
            {
                StartButton.GetComponent<Image>().material = null;
            }
            else
            {
                StartButton.GetComponent<Image>().material = Interface.Instance.GreyMaterial;
            }
        }
    }

    #endregion

    public UnitPanel unitPanel;

    /// <summary>
    /// Drops the card choice and its highlight but leaves SquadSelected as it is.
    /// </summary>
    public void DeselectSquad()
    {
        SquadChoosen = false;
        if (PreviousButtonImage != null)
        {
            PreviousButtonImage.color = Color.white;
        }
        unitPanel.DeselectActiveSquad();
        UpdateUI();
    }

    /// <summary>
    /// Computes the spawn point from BaseSpawnPos. It steps ReinforcementSpawnDistance away from
    /// the enemy base point, clamps the result inside the map corners with a margin, then slides up
    /// to 4 units sideways toward the tapped side. The squad is sent toward the tapped ground point
    /// as a reinforcement.
    /// </summary>
    public void SpawnReinforcement()
    {
        if (SquadSelected > 0)
        {
            // Raid map mode in a city capture battle spends one counter for this unit type.
            if (MainController.Instance.MapMode == MainController.MapModes.Raid && MainController.CurrentBattleType == BattleType.CityCapture)
            {
                ArmyController.Instance.RemoveCounter(CurrentUnitID, true);
            }

            BattleSoundManager.Instance.PlayReinforcementSound();

            Vector3 TargetPos = InputToWorldPos();
            touchState = 2;


            var closestEnemyPos = BattleController.Instance.GetEnemyBasePoint();


            // Points from the enemy base toward the zone centre, so the spawn lands behind the
            // player's zone. For example, a zone at (0,0,0), an enemy base at (0,0,20) and a
            // distance of 5 give (0,0,-5).
            Vector3 ResultPos = BaseSpawnPos - closestEnemyPos;

            ResultPos = ResultPos.normalized;
            ResultPos = ResultPos * BattleController.Instance.ReinforcementSpawnDistance;
            ResultPos = BaseSpawnPos + ResultPos;

            //Move spawn to map borders

            Vector3 leftCorner = BattleMap.Instance.GetHexPos(0, 0);
            // leftCorner is hex (0,0); the clamps below treat it as minimum x and maximum z, and
            // rightCorner as maximum x and minimum z.
            Vector3 rightCorner = BattleMap.Instance.GetHexPos(true, true);

            float BorderDist = BattleController.Instance.MinReinforcementMapBorderDistance;
            // With leftCorner.x = -20 and BorderDist 3, any x at or below -17 becomes -17.
            if (ResultPos.x <= leftCorner.x + BorderDist)
            {
                ResultPos.x = leftCorner.x + BorderDist;
            }
            else if (ResultPos.x > rightCorner.x - BorderDist)
            {
                ResultPos.x = rightCorner.x - BorderDist;
            }

            // Same margin on z, measured down from leftCorner and up from rightCorner.
            if (ResultPos.z >= leftCorner.z - BorderDist)
            {
                ResultPos.z = leftCorner.z - BorderDist;
            }
            else if (ResultPos.z < rightCorner.z + BorderDist)
            {
                ResultPos.z = rightCorner.z + BorderDist;
            }




            // The zone's forward direction is Vector3.forward turned RotationZ degrees about the
            // up axis; crossing it with up gives the sideways tangent.
            Vector3 baseDirection = Quaternion.AngleAxis(PlayerZone.Instance.RotationZ, Vector3.up) * Vector3.forward;
            baseDirection = baseDirection.normalized;

            Vector3 Tangent = Vector3.Cross(baseDirection, Vector3.up);

            Vector3 result = TargetPos - BaseSpawnPos;
            result = result.normalized;

            // The dot product of the tangent with the unit direction to the tap lies between -1
            // and 1. A tap straight ahead adds no offset, one directly to the side adds the full 4
            // units, and a tap on BaseSpawnPos itself normalizes to zero and adds nothing.
            float compareResult = Vector3.Dot(Tangent, result);

            Vector3 Offset = Tangent * compareResult * 4;

            ResultPos += Offset;

            // Hides the card highlight as soon as a reinforcement is sent.
            ActiveUnit.gameObject.SetActive(false);

            CreateSquad(ResultPos, SquadSelected, TargetPos, true);
            BattleController.Instance.SubstractArmyPoints(SquadCost);

            // The card stays chosen only while the remaining points cover another squad of the
            // same cost.
            if (BattleController.Instance.HasAmountOfPoints(SquadCost) == false)
            {
                SquadChoosen = false;
            }
        }
    }

    /// <summary>
    /// Creates a player squad of type ID at the zone centre plus pos, aimed at its own spawn point,
    /// without the reinforcement flag, points or counters.
    /// </summary>
    public void SpawnFakeReinforcement(int ID, Vector3 pos)
    {
        Vector3 PosReal = PlayerZone.Instance.ZoneRect.transform.position + pos;

        var closestEnemyPos = BattleController.Instance.GetEnemyBasePoint();


        Vector3 ResultPos = BaseSpawnPos - closestEnemyPos;

        ResultPos = ResultPos.normalized;
        ResultPos = ResultPos * BattleController.Instance.ReinforcementSpawnDistance;
        ResultPos = BaseSpawnPos + ResultPos;
        CreateSquad(PosReal, ID, PosReal, false);
    }


    #region UI FX

    /// <summary>
    /// On mobile platforms it reads touch 0, which must exist; elsewhere it returns the mouse
    /// position. z is 0 on mobile.
    /// </summary>
    Vector3 GetTouchPosition()
    {
        Vector3 InputPosition = Vector3.zero;
        //Test for touch devices
        if (Application.isMobilePlatform)
        {
            InputPosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
        }
        else
        {
            InputPosition = Input.mousePosition;
        }

        return InputPosition;
    }

    /// <summary>
    /// Moves the tap indicator to the ground point under pos, which is the origin when nothing is
    /// hit, and replays its Fade animation from the start.
    /// </summary>
    void ClickEffect(Vector3 pos)
    {
        Vector3 TargetPos = CastFromScreenToGround(pos);

        TapIndicator.Play("Fade", 0, 0);

        TargetPos.y = 0;
        TapIndicator.transform.position = TargetPos;
    }

    #endregion


    #region DirKeys

    /// <summary>
    /// Same input choice as GetTouchPosition, then projected onto the ground; on mobile it requires
    /// an active touch.
    /// </summary>
    public Vector3 InputToWorldPos()
    {
        Vector3 InputPosition = Vector3.zero;
        //Test for touch devices
        if (Application.isMobilePlatform)
        {
            InputPosition.x = Input.GetTouch(0).position.x;
            InputPosition.y = Input.GetTouch(0).position.y;
        }
        else
        {
            InputPosition = Input.mousePosition;
        }

        Vector3 TargetPos = CastFromScreenToGround(InputPosition);

        return TargetPos;
    }

    /// <summary>
    /// Casts up to 100 units from the main camera across all layers and returns the hit point with
    /// y set to 0; a miss returns Vector3.zero.
    /// </summary>
    public Vector3 CastFromScreenToGround(Vector3 Input)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input);

        RaycastHit hit = new RaycastHit(); //Raycast success 
        Physics.Raycast(ray, out hit, 100f);

        Vector3 Result = Vector3.zero;

        if (hit.collider != null)
        {
            Result = hit.point;
        }
        Result.y = 0;


        return Result;
    }

    /// <summary>
    /// Returns the raw hit, so callers can test its collider, which stays null on a miss.
    /// </summary>
    public RaycastHit GetCastFromScreenToGround(Vector3 Input)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input);

        RaycastHit hit = new RaycastHit(); //Raycast success 
        Physics.Raycast(ray, out hit, 100f);

        Vector3 Result = Vector3.zero;

        return hit;
    }

    /// <summary>
    /// Masked variant: collider is null unless something on hitMask is hit within 100 units, and
    /// the point is flattened to y 0.
    /// </summary>
    public Vector3 CastFromScreenToGround(Vector3 Input, LayerMask hitMask, out Collider collider)
    {
        collider = null;

        Ray ray = Camera.main.ScreenPointToRay(Input);

        RaycastHit hit = new RaycastHit(); //Raycast success 
        Physics.Raycast(ray, out hit, 100f, hitMask);

        Vector3 Result = Vector3.zero;

        if (hit.collider != null)
        {
            collider = hit.collider;
            Result = hit.point;
        }
        Result.y = 0;

        return Result;
    }
    #endregion

    /// <summary>
    /// Snapshot of the army points taken once in Start.
    /// </summary>
    private int MaxArmyPoints;
    public Text ArmyPointsCounter;
    public RectTransform armyPointsPanel;

    /// <summary>
    /// Builds ArmyInfo for a team 1 squad facing the zone's RotationZ, at the player's level for
    /// that unit type, and passes creation to BattleController.CreateSquadInit. In the map editor
    /// the level comes from TypeLevels, indexed by BalanceController.GetUnitType(Type), which must
    /// return 0 to 4.
    /// </summary>
    public void CreateSquad(Vector3 initPoint, int Type, Vector3 Target, bool isReinforcement)
    {
        int Team = 1;
        ArmyInfo info = new ArmyInfo();
        info.TypeID = Type;
        info.Rotation = PlayerZone.Instance.RotationZ;
        info.Level = Player.Instance.GetUnitLevel(Type);

        if (ArmyController.Instance.MapEditor)
        {
            int Cost = BalanceController.Instance.GetUnitType(Type);
            info.Level = Instance.TypeLevels[Cost];
        }

        BattleController.Instance.CreateSquadInit(initPoint, Team, info, Target, isReinforcement);
    }

    /// <summary>
    /// Five levels, read only by the map editor path of CreateSquad.
    /// </summary>
    public int[] TypeLevels = new int[5];

    public void PressZone(int zone_id)
    {
    }

    /// <summary>
    /// Gives up once: it calls FinishBattle(0) and loads the main scene. isGaveUp blocks repeats,
    /// and a running tutorial or a missing Player blocks it entirely.
    /// </summary>
    public void CloseBattle()
    {
        Debug.Log("Press Give Up");
        if (!TutorialEngine.InProgress && Player.Instance != null && !isGaveUp)
        {
            MainController.Instance.FinishBattle(0);
            MainController.Instance.ToMainScene();

            isGaveUp = true;
        }
    }

    /// <summary>
    /// Saves the edited army before returning to the main scene; blocked during tutorials or
    /// without a Player.
    /// </summary>
    public void CloseEditorBattle()
    {
        Debug.Log("Press Editor Close");
        if (!TutorialEngine.InProgress && Player.Instance != null)
        {
            BattleController.Instance.SaveArmy();
            MainController.Instance.ToMainScene();
        }
    }

    /// <summary>
    /// Refuses to start without units on the field. Otherwise it clears the card and drag state,
    /// starts the repeating HP refresh and starts the battle in BattleController.
    /// </summary>
    public void StartBattle()
    {
        if (!BattleController.Instance.HaveUnitsOnField())
        {
            Debug.Log("Cant start battle without units on field");
            return;
        }
        SquadSelected = 0;
        SquadChoosen = false;
        BattleStarted = true;
        touchState = 0;

        PlacementImage.SetActive(false);

        // Repeats every 0.75 seconds from now on, found by name, so renaming UpdatePlayersHP stops
        // the refresh without a compile error.
        InvokeRepeating("UpdatePlayersHP", 0, 0.75f);


        BattleController.Instance.StartBattle();
        EditorZone.SetActive(false);
        PlacementImage.SetActive(false);
        if (PreviousButtonImage != null)
        {
            PreviousButtonImage.color = Color.white;
        }
        ActiveUnit.gameObject.SetActive(false);
        UpdateUI();

        StartButton.SetActive(false);

        if(SetTargetButtonIcon != null)
        {
            // Stays grey during tutorials and on map 1_2.
            if (TutorialEngine.InProgress || ArmyController.Instance.MapName == "1_2")
            {
                SetTargetButtonIcon.color = Color.gray;
            }
            else
            {
                SetTargetButtonIcon.color = Color.white;
            }
        }

        ReinforcementModeButton.Instance.ButtonImage.color = Color.white;
    }

    //Logic
    bool AllowPlaceSquad = false;
    /// <summary>
    /// Set only by StartBattle; from then on taps send reinforcements instead of placing squads.
    /// </summary>
    bool BattleStarted = false;
    /// <summary>
    /// 0 means idle. 1 means a card is being dragged before the battle, which FixedUpdate tracks. 2
    /// lasts for the rest of a frame in which a squad was placed or a reinforcement sent.
    /// </summary>
    int touchState = 0;
    /// <summary>
    /// Raised by PressSquad and dropped after a reinforcement tap, on deselect, at battle start, or
    /// when points no longer cover the card.
    /// </summary>
    bool SquadChoosen = false;
    /// <summary>
    /// Time of the last card press, used by Update to skip map touches in the next 0.05 seconds.
    /// </summary>
    float ButtonPressTime = 0;

    public bool SpellChoosen = false;

    //Health UI
    private float MyTotalHP = 0;
    /// <summary>
    /// Current values are reloaded from BattleController on each refresh. Totals change only in
    /// UpdateHealthBar, when current rises above them, or in ResetTotalHP.
    /// </summary>
    private float EnemyTotalHP = 0;
    private float MyCurrentHP = 0;
    private float EnemyCurrentHP = 0;

    /// <summary>
    /// Truncates to int; any team other than 1 counts as the enemy.
    /// </summary>
    public int GetTeamTotalHP(int Team)
    {
        if (Team == 1)
        {
            return (int)MyTotalHP;
        }
        else
        {
            return (int)EnemyTotalHP;
        }
    }

    /// <summary>
    /// Only lowers the cached value. No bar or text is redrawn, and the next UpdatePlayersHP
    /// replaces it with BattleController's figure.
    /// </summary>
    public void SubstractTeamHP(int Team, float Damage)
    {
        if (Team == 1)
        {
            MyCurrentHP -= Damage;
        }
        else
        {
            EnemyCurrentHP -= Damage;
        }
    }

    /// <summary>
    /// Parameterless refresh driven by InvokeRepeating from StartBattle. It has no editor check of
    /// its own, though UpdateHealthBar still returns early in editor map mode.
    /// </summary>
    void UpdatePlayersHP()
    {
        MyCurrentHP = BattleController.Instance.GetTeamHP(1);
        EnemyCurrentHP = BattleController.Instance.GetTeamHP(2);

        HP_MyText.text = "HP " + MyCurrentHP;
        HP_EnemyText.text = "HP " + EnemyCurrentHP;

        UpdateHealthBar(1);
        UpdateHealthBar(2);
    }

    /// <summary>
    /// Reloads and redraws only the given team's value; any team other than 1 is the enemy. Both
    /// texts are still rewritten.
    /// </summary>
    public void UpdatePlayersHP(int Team)
    {
        if (MainController.Instance.MapMode == MainController.MapModes.Editor)
        {
            return;
        }
        if (Team == 1)
        {
            MyCurrentHP = BattleController.Instance.GetTeamHP(1);
            UpdateHealthBar(1);
        }
        else
        {
            EnemyCurrentHP = BattleController.Instance.GetTeamHP(2);
            UpdateHealthBar(2);
        }

        HP_MyText.text = "HP " + MyCurrentHP;
        HP_EnemyText.text = "HP " + EnemyCurrentHP;
    }

    /// <summary>
    /// On a mouse click, sends BattleController.TestUnit, if one is set, to the RaycastPlane point
    /// under the cursor and updates its facing.
    /// </summary>
    void TestCharacter()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 screenPosition = Input.mousePosition;
            Vector3 position = Camera.main.ScreenToWorldPoint(screenPosition);
            Ray castPoint = Camera.main.ScreenPointToRay(screenPosition);
            Collider hit = RaycastPlane.GetComponent<Collider>();
            RaycastHit hitInfo;
            bool didHit = hit.Raycast(castPoint, out hitInfo, 100.0F);
            if (didHit == true)
            {
                position = hitInfo.point;
                if (BattleController.Instance.TestUnit != null)
                {
                    BattleController.Instance.TestUnit.SetTarget(position);
                    BattleController.Instance.TestUnit.SetDirection();
                }
            }
        }
    }

    //UI setup
    public Text Player1Name, Player2Name;
    /// <summary>
    /// Also acts as a switch: when it is null, Start skips the army check, and CheckIfHasArmy
    /// changes nothing.
    /// </summary>
    public GameObject StartButton;
    public GameObject startBtnPointer;

    /// <summary>
    /// Set after the first successful give-up so CloseBattle cannot finish the battle twice.
    /// </summary>
    bool isGaveUp;
    public GameObject PlayerIcon, EnemyIcon;

    /// <summary>
    /// Runs only while a card is dragged before the battle. It moves the drag image and marker to
    /// the pointer and decides AllowPlaceSquad. Every CheckPoint must lie on GreenZoneCollider, and
    /// no collider tagged squad may lie under the centre or under any CheckPoint.
    /// </summary>
    void FixedUpdate()
    {
        if (touchState == 1 && SquadChoosen && !BattleStarted)
        {
            Vector3 screenPosition = Input.mousePosition;
            // If the ray misses RaycastPlane, this ScreenToWorldPoint result is used instead,
            // flattened to y 0.
            Vector3 position = Camera.main.ScreenToWorldPoint(screenPosition);

            Ray castPoint = Camera.main.ScreenPointToRay(screenPosition);

            Collider hit = RaycastPlane.GetComponent<Collider>();
            RaycastHit hitInfo; // make sure your layer is set otherwise you wont be able to hit anything.
            bool didHit = hit.Raycast(castPoint, out hitInfo, 100.0F);
            if (didHit == true)
            {
                position = hitInfo.point;
            }

            position.y = 0;
            DragImage.transform.position = position;


            Vector3 CheckWorldPos = position;

            if (BattleStarted == false)
            {
                PlacementImage.SetActive(true);
                PlacementImage.transform.position = position;

                // InitPosition follows the pointer only before the battle; Update spawns the
                // placed squad here.
                InitPosition = position;
            }

            bool CanSpawn = true;
            CheckWorldPos.y = 0;

            Vector3 Position = InitPosition;
            Position.y = 5;
            Ray ray = new Ray(Position, new Vector3(0, -1, 0));

            bool InGreenZone = true;
            CanSpawn = true;
            // Rays start 5 units up and point down; one CheckPoint off the green zone is enough to
            // refuse placement.
            foreach (Transform CheckPoint in CheckPoints)
            {
                Position = CheckPoint.transform.position;
                Position.y = 5;
                ray = new Ray(Position, new Vector3(0, -1, 0));

                RaycastHit details;
                if (GreenZoneCollider.Raycast(ray, out details, 100.0F) == false)
                {
                    InGreenZone = false;
                    break;
                }
            }

            if (InGreenZone == false)
            {
                CanSpawn = false;
            }
            RaycastHit[] hits; // make sure your layer is set otherwise you wont be able to hit anything.

            if (CanSpawn)
            {
                BoxCollider BC = PlacementImage.GetComponent<BoxCollider>();

                Position = InitPosition;
                Position.y = 5;
                ray = new Ray(Position, new Vector3(0, -1, 0));
                // Tests the footprint centre first; any collider tagged squad along the ray
                // refuses placement.
                hits = Physics.RaycastAll(ray, 100f);

                if (hits.Length > 0)
                {
                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].collider.tag == "squad")
                        {
                            CanSpawn = false;
                            break;
                        }
                    }
                }
            }



            if (CanSpawn)
            {
                // Then tests each CheckPoint the same way and stops at the first squad found.
                foreach (Transform CheckPoint in CheckPoints)
                {
                    Position = CheckPoint.transform.position;
                    Position.y = 5;
                    ray = new Ray(Position, new Vector3(0, -1, 0));

                    hits = Physics.RaycastAll(ray, 100f);

                    if (hits.Length > 0)
                    {
                        for (int i = 0; i < hits.Length; i++)
                        {
                            if (hits[i].collider.tag == "squad")
                            {
                                CanSpawn = false;
                                break;
                            }
                        }
                        if (CanSpawn == false)
                        {
                            break;
                        }
                    }
                }
            }


            if (CanSpawn)
            {
                AllowPlaceSquad = true;
                PlacementImage.GetComponent<SpriteRenderer>().sprite = PlaceAreaGreen;
            }
            else
            {
                AllowPlaceSquad = false;
                PlacementImage.GetComponent<SpriteRenderer>().sprite = PlaceAreaRed;
            }
        }

        // Cleared every physics step, even when nothing is dragged, which lets the next placement
        // tap through.
        YieldFixedUpdate = false;
    }

    #region SetTarget

    /// <summary>
    /// While true, Update treats taps as squad picks for a forced target; ConfirmSetTarget clears
    /// it.
    /// </summary>
    public bool SetTargetMode = false;
    bool castSetTarget = false;

    /// <summary>
    /// Current picks. The enemy can be chosen only after the ally, and both are cleared by
    /// ConfirmSetTarget.
    /// </summary>
    Squad SetTargetAlly, SetTargetEnemy;

    public LineRenderer ConnectingLine;
    /// <summary>
    /// Needs both picks. It clears their highlights, leaves set-target mode, unpauses
    /// BattleController and fires OnTimeResume, makes the ally force-target the enemy, then sets
    /// every banner animation to Empty. Returns false and changes nothing when either pick is
    /// missing.
    /// </summary>
    public bool ConfirmSetTarget()
    {
        if (SetTargetEnemy != null && SetTargetAlly != null)
        {
            for (int j = 0; j < SetTargetEnemy.HeroList.Count; j++)
            {
                SetTargetEnemy.HeroList[j].ResetHighlight();
            }

            for (int j = 0; j < SetTargetAlly.HeroList.Count; j++)
            {
                SetTargetAlly.HeroList[j].ResetHighlight();
            }

            SetTargetMode = false;
            BattleController.Pause = false;
            BattleController.OnTimeResume.Invoke();
            castSetTarget = false;

            SetTargetAlly.ForceNewTarget(SetTargetEnemy);

            SetTargetAlly = null;
            SetTargetEnemy = null;

            for (int j = 0; j < BattleController.Instance.AllSquads.Count; j++)
            {
                BattleController.Instance.AllSquads[j].Banner.animator.Play("Empty", 0, 0);
            }

            SetTargetButtonIcon.color = Color.white;
            return true;
        }

        return false;
    }

    #endregion

    public void SelectFirst()
    {
        unitPanel.SelectFirst();
    }

    /// <summary>
    /// Card handler. It records the cost, the unit ID and the press time, marks the card as active
    /// and moves the ActiveUnit highlight onto the card.
    /// </summary>
    public void PressSquad(int number, int UnitID, int Cost, GameObject selectedButton)
    {
        SquadCost = Cost;
        SquadSelected = UnitID;
        CurrentUnitID = UnitID;
        SquadChoosen = true;
        unitPanel.MarkCardAsActive(CurrentUnitID);
        PlacementImage.SetActive(false);

        ButtonPressTime = Time.time;
        ActiveUnit.gameObject.SetActive(true);
        if (PreviousButtonImage != null)
        {
            PreviousButtonImage.color = Color.white;
        }

        // With no selectedButton it falls back to the EventSystem's selected object, which must
        // then be set, or the GetComponent below fails.
        GameObject currentSelectedUnit = selectedButton == null ? EventSystem.current.currentSelectedGameObject : selectedButton;

        RectTransform CurrentRect = currentSelectedUnit.GetComponent<RectTransform>();
        ActiveUnit.anchoredPosition = CurrentRect.anchoredPosition;

        if (EditDefenceController.Instance != null && MainController.Instance.MapMode == MainController.MapModes.Editor)
        {
            EditDefenceController.Instance.ButtonPressed(UnitID);
        }

        UISound.PlaySoundData.Invoke(cardPress);
    }

    private Squad LastAffectedSquad;

    private float StartDragTime;
    private float EndDragTime;

    [SerializeField]
    private SoundData cardPress;
    [SerializeField]
    private SoundData spellPress;

    public GameObject BattleUIInterface;
    public GameObject EditorUIInterface;

    public BoxCollider MapCollider;

    #region Accesors

    /// <summary>
    /// Points charged for each squad, taken from the last PressSquad.
    /// </summary>
    private int SquadCost;

    /// <summary>
    /// Totals grow only before the battle. UpdateHealthBar copies the alive count into the total
    /// when HP rises above the stored total.
    /// </summary>
    private int MyUnitCountTotal = 0;
    private int EnemyUnitCountTotal = 0;

    /// <summary>
    /// Alive counts change before and during the battle; RemoveFromUnitCounter lowers them without
    /// any redraw.
    /// </summary>
    private int MyUnitCountAlive = 0;
    private int EnemyUnitCountAlive = 0;

    public int GetSelectedSpellID()
    {
        return CurrentSpellID;
    }

    public void ResetSelectedSpellID()
    {
        CurrentSpellID = 0;
    }

    /// <summary>
    /// Outside editor map mode, the UpdatePlayersHP(Team) call reloads the current value from
    /// BattleController, so the added HP lasts only until then.
    /// </summary>
    public void AddToTeamHP(int Team, float HP)
    {
        if (Team == 1)
        {
            MyCurrentHP += HP;
        }
        else
        {
            EnemyCurrentHP += HP;
        }
        UpdatePlayersHP(Team);
    }

    /// <summary>
    /// Before the battle, both total and alive counts grow. Afterwards only the alive count grows,
    /// and the team's HP is refreshed.
    /// </summary>
    public void AddToTotalUnitCounter(int Team, int Amount)
    {
        if (!BattleStarted)
        {
            if (Team == 1)
            {
                MyUnitCountTotal = MyUnitCountTotal + Amount;
                MyUnitCountAlive = MyUnitCountAlive + Amount;
            }
            else
            {
                EnemyUnitCountTotal = EnemyUnitCountTotal + Amount;
                EnemyUnitCountAlive = EnemyUnitCountAlive + Amount;
            }
        }
        else
        {
            if (Team == 1)
            {
                MyUnitCountAlive = MyUnitCountAlive + Amount;
            }
            else
            {
                EnemyUnitCountAlive = EnemyUnitCountAlive + Amount;
            }
            UpdatePlayersHP(Team);
        }
    }

    /// <summary>
    /// Lowers only the alive count; nothing is redrawn.
    /// </summary>
    public void RemoveFromUnitCounter(int Team, int Amount)
    {
        if (Team == 1)
        {
            MyUnitCountAlive -= Amount;
        }
        else
        {
            EnemyUnitCountAlive -= Amount;
        }
    }

    /// <summary>
    /// Makes the current HP the new full-bar reference, so the next redraw shows a full bar.
    /// </summary>
    public void ResetTotalHP(int TeamID)
    {
        if (TeamID == 1)
        {
            MyTotalHP = MyCurrentHP;
        }
        else
        {
            EnemyTotalHP = EnemyCurrentHP;
        }
    }

    #endregion
    private Image PreviousButtonImage;

    public Image HP_MyBar, HP_EnemyBar;
    public Text HP_MyText, HP_EnemyText;

    /// <summary>
    /// Width of a full bar in UI units.
    /// </summary>
    private float FilledHealthBarSizeX = 254;
    /// <summary>
    /// Width of the bar at zero HP; it is never assigned in this class, so it stays 0.
    /// </summary>
    private float StartingPointX;
    private float YSize = 22.4f;
    /// <summary>
    /// Width is StartingPointX + (254 - StartingPointX) * current / total, truncated to int. With a
    /// total of 1000 and a current of 400 that is 101.6, drawn as 101. When current exceeds the
    /// stored total, the total is raised to it, the bar is drawn full and the unit total is set to
    /// the alive count.
    /// </summary>
    public void UpdateHealthBar(int TeamID)
    {
        if (MainController.Instance.MapMode == MainController.MapModes.Editor)
        {
            return;
        }

        float MaxAmount = FilledHealthBarSizeX - StartingPointX;
        float CofCurrentHp = 0;
        float Result = 0;

        if (TeamID == 1)
        {
            if (MyCurrentHP > MyTotalHP)
            {
                MyTotalHP = MyCurrentHP;

                HP_MyBar.rectTransform.sizeDelta = new Vector2(FilledHealthBarSizeX, YSize);


                MyUnitCountTotal = MyUnitCountAlive;

            }
            else
            {
                CofCurrentHp = MaxAmount / MyTotalHP;
                Result = CofCurrentHp * MyCurrentHP;
                Result += StartingPointX;
                HP_MyBar.rectTransform.sizeDelta = new Vector2((int)Result, YSize);
            }
        }
        else
        {
            if (EnemyCurrentHP > EnemyTotalHP)
            {
                EnemyTotalHP = EnemyCurrentHP;
                HP_EnemyBar.rectTransform.sizeDelta = new Vector2(FilledHealthBarSizeX, YSize);

                EnemyUnitCountTotal = EnemyUnitCountAlive;
            }
            else
            {
                CofCurrentHp = MaxAmount / EnemyTotalHP;
                Result = CofCurrentHp * EnemyCurrentHP;
                Result += StartingPointX;
                HP_EnemyBar.rectTransform.sizeDelta = new Vector2((int)Result, YSize);
            }
        }

    }

    /// <summary>
    /// Greys the editor save button, when one exists, before saving the army.
    /// </summary>
    public void SaveButton()
    {
        if (EditDefenceController.Instance != null)
        {
            if (EditDefenceController.Instance.SaveButton != null)
            {
                EditDefenceController.Instance.SaveButton.GetComponent<Image>().material = Interface.Instance.GreyMaterial;
            }
        }
        BattleController.Instance.SaveArmy();
    }

    /// <summary>
    /// Fixed pool; each entry reports through isActive whether it is busy.
    /// </summary>
    public SquadRewardAnimation[] RewardAnimations;

    /// <summary>
    /// Uses the first idle animation, flying toward the army points counter; if all are busy, the
    /// reward is not animated.
    /// </summary>
    public void PlayRewardAnimation(Vector3 spawnPos, int Reward)
    {
        for (int i = 0; i < RewardAnimations.Length; i++)
        {
            if (RewardAnimations[i].isActive == false)
            {
                RewardAnimations[i].Play(Reward, spawnPos, ArmyPointsCounter.rectTransform);
                break;
            }
        }
    }

    #region PauseMenu
    /// <summary>
    /// Limits for GetRewardType: up to 30 is type 1, up to 50 type 2, anything higher type 3.
    /// </summary>
    private int LowReward = 30;
    private int MiddleReward = 50;
    private int HighReward = 70;

    /// <summary>
    /// Both bounds are inclusive, so 30 gives 1, 50 gives 2 and 51 gives 3.
    /// </summary>
    public int GetRewardType(int Reward)
    {
        if (Reward <= LowReward)
        {
            return 1;
        }
        else if (Reward <= MiddleReward)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    public GameObject PauseUI;

    public void Resume()
    {
        Time.timeScale = 1f;
        PauseUI.SetActive(false);
    }

    /// <summary>
    /// Refused while a tutorial is active; Resume has no such check.
    /// </summary>
    public void Pause()
    {
        if (!TutorialEngine.Instance.IsTutorActiveNow())
        {
            Time.timeScale = 0;
            PauseUI.SetActive(true);
        }
    }

    #endregion

    #region WorldUI
    /// <summary>
    /// Treats the rect's position as a screen point, as on a screen-space overlay canvas, and
    /// projects it 10 units in front of the main camera.
    /// </summary>
    public Vector3 GetWorldPosOfUI(RectTransform rect)
    {
        Vector3 screenPosition = rect.position;
        screenPosition.z = 10;
        Vector3 position = Camera.main.ScreenToWorldPoint(screenPosition);

        return position;
    }

    /// <summary>
    /// The local ForwardDir hides the field of the same name; only the returned unit vector leaves
    /// the method.
    /// </summary>
    public Vector3 GetProjectionDirFromUI(Camera cam, Transform ui)
    {
        Vector3 ForwardDir = ui.position - cam.transform.position;
        ForwardDir = ForwardDir.normalized;

        return ForwardDir;
    }

    /// <summary>
    /// Set to 60 degrees about X in Awake; this class only exposes it.
    /// </summary>
    public Quaternion IsoRotation;

    public void SetGlobalCanvasFrowardDirection()
    {
        ForwardDir = GetProjectionDirFromUI(Camera.main, ArmyPointsCounter.transform);
    }
    #endregion

    /// <summary>
    /// Flips between Optimal and Rush; nothing in this class reads the result.
    /// </summary>
    public void SwitchReinforcementMode()
    {
        reinforcementMode = reinforcementMode == ReinforcementModes.Optimal ? ReinforcementModes.Rush : ReinforcementModes.Optimal;
    }

    /// <summary>
    /// During tutorials, steps below 10 ignore the button; otherwise BattleController enters
    /// set-target mode.
    /// </summary>
    public void SetTargetModeButton()
    {
        if (TutorialEngine.InProgress)
        {
            if (TutorialEngine.Instance.CurrentStepID < 10)
            {
                return;
            }
        }

        BattleController.Instance.SetTargetMode();
    }
}
