/*
 * Moves the capital map's camera object in response to ScrollRect drags and keeps it inside scaled
 * borders. It also places the build buttons panel over a tapped building. OnScroll and Update both
 * pass positions through NormalizePos, except while a FocusOnPosition move runs, which
 * NavigationEnd marks. ShowBuildButtons converts the building's world position to screen space and
 * clamps it with CorrectWindowPosition, using panel sizes that Start scales to the screen, then
 * converts it to canvas space for the panel. The static AllowPress is cleared when a drag exceeds
 * MapSencity and set again on the next mouse press, while the static OpenBuildButtons tracks
 * whether the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CapitalMap : MonoBehaviour
{
    public static CapitalMap Instance;

    /// <summary>
    /// Shared flag that a fast scroll clears and that Update sets true again on each new press.
    /// </summary>
    public static bool AllowPress = true;
    
    private Camera CapitalCamera;
    private bool MapLoaded = false;

    /// <summary>
    /// Camera position limits in local units, which NormalizePos multiplies by Scale and ScaleY.
    /// </summary>
    [SerializeField, Header("Borders")] private float MinX = -9f;
    [SerializeField] private float MaxX = 4.5f;
    [SerializeField] private float MinY = -2.33f;
    [SerializeField] private float MaxY = 10.8f;

    private float MinXZoomed = -4.2099999f;
    private float MaxXZoomed = 0.12999999f;

    private float MinYZoomed =  -1.3899999f;
    private float MaxYZoomed = 3.1800001f;

    /// <summary>
    /// Converts scroll velocity into camera movement in OnScroll.
    /// </summary>
    private float CameraSpeed = 0.02f;
    /// <summary>
    /// Velocity magnitude above which a drag counts as a scroll in IsScrolled and OnScroll.
    /// </summary>
    private float MapSencity = 50.0f;
    /// <summary>
    /// Time.time until which a focus move runs; while it lies in the future, Update stops clamping
    /// and OnScroll stops moving the camera.
    /// </summary>
    private float NavigationEnd = 0;
    public static float Scale = 1f;
    public static float ScaleY = 1f;

    private float Width;
    private float Height;
    private float currentScale = 1f;
    private GameObject ScrollObject;

    [Space]
    public UnityEngine.UI.ScrollRect ScrollArea;
    
    public GameObject BuildButtons;

    public static bool OpenBuildButtons = false;

    public static float BuildPanelWidth = 330.0f;
    public static float BuildPanelHeight = 250.0f;
    /// <summary>
    /// Captured from the static initial values, which run in textual order, so these read 330 and
    /// 250. Start always scales from them, so repeated Start calls don't compound the factor.
    /// </summary>
    private static readonly float BaseBuildPanelWidth = BuildPanelWidth;
    private static readonly float BaseBuildPanelHeight = BuildPanelHeight;
    private float BuildWindowOffsetY = 0.0f;

    private Vector2 referenceResolution = new Vector2(853f, 533f);
    private float ScreenCooficient = 1.2f;

    void Start()
    {
        CapitalCamera = Interface.Instance.CapitalCamera.GetComponent<Camera>();
        ScrollObject = Interface.Instance.CapitalCamera;

        Width = MaxX - MinX;
        Height = MaxY - MinY;

        // Screen.width is an int but referenceResolution.x is a float, so this is float division.
        float FactorX = (Screen.width / referenceResolution.x);
        float FactorY = (Screen.height / referenceResolution.y);

        LogController.Log("factorx"+ FactorX, LogController.LogType.Info);
        LogController.Log("factory"+ FactorY, LogController.LogType.Info);

        // A 1706x1066 screen gives factors of 2 and 2, so the panel becomes 330*2*1.2=792 by
        // 250*2*1.2=600 pixels.
        BuildPanelWidth = BaseBuildPanelWidth * FactorX * ScreenCooficient;
        BuildPanelHeight = BaseBuildPanelHeight * FactorY * ScreenCooficient;
        LogController.Log(Screen.width, LogController.LogType.Info);
        LogController.Log(Screen.height, LogController.LogType.Info);
    }

    Vector3 TempPos;

    /// <summary>
    /// Set by ShowBuildButtons; CurrentPlaceID is the place used for the level check.
    /// </summary>
    public static int CurrentBuildingID = 0;
    public static int CurrentPlaceID = 0;

    private bool BuildingOpened;
    
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// currentScale also multiplies OnScroll's movement, so a larger scale moves the camera further
    /// per unit of velocity.
    /// </summary>
    public void SetScale(float scale)
    {
        currentScale = scale;
        ScrollObject.transform.localScale = new Vector3(scale, scale, 1.0f);
    }    

    void Update()
    {
        Vector3 p = ScrollObject.transform.localPosition;
        // Clamps every frame outside focus moves, so positions set elsewhere are pulled back
        // inside the bounds.
        if (Time.time > NavigationEnd)
        {
            p = NormalizePos(p);
            ScrollObject.transform.localPosition = p;
        }

        if (OpenBuildButtons)
        {
            UpdateBuildingWindow();
        }

        if (Input.GetMouseButtonDown(0))
        {
            AllowPress = true;
        }
    }

    /// <summary>
    /// Takes the first effect in the pool that is not active in the hierarchy; when every effect is
    /// busy nothing plays, including the finish sounds.
    /// </summary>
    public void BuildingEndFXRequest(CapitalBuildingObject obj)
    {
        foreach (BuildEndFX fx in BuildEndFxPool)
        {
            if (!fx.gameObject.activeInHierarchy)
            {
                fx.Play(obj);
                SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.BuildingFinish);
                SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.BuildingFinishMusic);
                return;
            }
        }
    }

    public void CloseButtons()
    {
        if (OpenBuildButtons)
        {
            CloseBuildingButtons();
        }
    }

    public void OnPress()
    {
    }

    /// <summary>
    /// Clamps each axis on its own. With Scale 1, an x of -12 becomes -9 and a y of 11 becomes
    /// 10.8.
    /// </summary>
    public Vector3 NormalizePos(Vector3 pos)
    {
        bool flag = false;

        if (pos.x < MinX * Scale)
        {
            pos.x = MinX * Scale;
            flag = true;
        }
        if (pos.x > MaxX * Scale)
        {
            pos.x = MaxX * Scale;
            flag = true;
        }

        if (pos.y > MaxY * ScaleY)
        {
            pos.y = MaxY * ScaleY;
            flag = true;
        }
        if (pos.y < MinY * ScaleY)
        {
            pos.y = MinY * ScaleY;
            flag = true;
        }

        if (flag)
        {
        }

        return pos;
    }

    public bool IsScrolled()
    {
        if (ScrollArea.velocity.magnitude > MapSencity)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The dir argument is overwritten by ScrollArea.velocity, so movement always follows the
    /// ScrollRect.
    /// </summary>
    public void OnScroll(Vector2 dir)
    {
        dir = ScrollArea.velocity;
        if (dir.magnitude > MapSencity)
            AllowPress = false;


        if (Time.time > NavigationEnd)
        {
            Vector3 p = ScrollObject.transform.localPosition;
            // The camera moves against the velocity: a velocity of (100, 0) with deltaTime 0.02
            // and scale 1 moves x by -100*0.02*0.02 = -0.04.
            p.x -= dir.x * CameraSpeed * Time.deltaTime * currentScale;
            p.y -= dir.y * CameraSpeed * Time.deltaTime * currentScale;
            TempPos = NormalizePos(p);
            ScrollObject.transform.localPosition = TempPos;
        }

        // Any scroll closes an open panel.
        if (OpenBuildButtons)
        {
            CloseBuildingButtons();
        }
    }

    /// <summary>
    /// Windmill and houses both open the house window, and ids not listed do nothing.
    /// </summary>
    public void OpenBuilding(int ID)
    {
        switch (ID)
        {
            case BuildingTypes.TOWNHALL:
                Interface.Instance.OpenTownHallWindow();
                break;
            case BuildingTypes.SWORDSMEN_BUILDING:
                Interface.Instance.OpenSwordersWindow();
                break;
            case BuildingTypes.HOUSES:
                Interface.Instance.OpenHouseWindow();
                break;
            case BuildingTypes.EMBASSY:
                Interface.Instance.OpenEmbassyWindow();
                break;
            case BuildingTypes.IPODROM:
                Interface.Instance.OpenIpodromWindow();
                break;
            case BuildingTypes.ARCHER_BUILDING:
                Interface.Instance.OpenArcheryWindow();
                break;
            case BuildingTypes.ARTILERY:
                Interface.Instance.OpenArtilleryWindow();
                break;
            case BuildingTypes.ACADEMY:
                Interface.Instance.OpenAcademiaWindow();
                break;
            case BuildingTypes.WAR_OFFICE:
                Interface.Instance.OpenWarOffice();
                break;
            case BuildingTypes.ALCHEMIST_LAB:
                Interface.Instance.OpenAlchemistWindow();
                break;
            case BuildingTypes.TREASURY:
                Interface.Instance.OpenTreasuryWindow();
                break;
            case BuildingTypes.WINDMILL:
                Interface.Instance.OpenHouseWindow();
                break;
            case BuildingTypes.BUILDING_CITY:
                Interface.Instance.OpenBuildCityWindow();
                break;
        }
    }

    public void ShowBuildButtons(GameObject BuildingObject, int BuildingID, int PlaceID, bool isUnique)
    {
        // When the tutorial check rejects this building and place, pending tutorial steps are
        // cancelled before the panel opens.
        if(!AdditionalTutor.Instance.Get.CheckCapitalBuildID(BuildingID, PlaceID))
        {
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 1, AdditionalTutor.CHECK_TYPE.CANCEL);
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_CAPITAL, 1, AdditionalTutor.CHECK_TYPE.CANCEL);
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
        }

        // For unique types CurrentPlaceID comes from the existing building of that type, or 0 if
        // there is none; the panel itself still receives the PlaceID argument.
        if (!isUnique)
        {
            CurrentPlaceID = PlaceID;
        }
        else
        {
            CapitalBuilding building = CapitalController.Instance.GetBuilding(BuildingID);
            if (building != null)
            {
                CurrentPlaceID = building.PlaceID;
            }
            else
            {
                CurrentPlaceID = 0;
            }
        }

        OpenBuildButtons = true;
        Vector3 pos = BuildingObject.transform.position;
        LogController.Log("world pos=" + pos, LogController.LogType.Info);
        Vector3 ScreenPos = CapitalCamera.WorldToScreenPoint(pos);
        LogController.Log("screen pos=" + Input.mousePosition, LogController.LogType.Info);

        // Stored so the panel can be placed again from the building while it stays open.
        SelectedBuildingPos = pos;

        float CameraPosX = Screen.width/2;
        float CameraPosY = Screen.height/2;

        Vector3 newPos = new Vector3(ScreenPos.x, ScreenPos.y);

        // BuildWindowOffsetY is 0 here, so the panel is centred on the building before clamping.
        newPos.y += BuildWindowOffsetY;

        // During the tutorial the panel is not clamped, so it stays exactly over the building even
        // if part of it is off-screen.
        if (!TutorialEngine.InProgress)
        {
                newPos = CorrectWindowPosition(newPos);         
        }

        Debug.Log("New Position" + newPos);

        Vector2 TestPos;
        // Maps the screen point into the main canvas's local space through the UI camera, and the
        // result is applied as the panel's anchoredPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(Interface.Instance.MainUICanvas.GetComponent<RectTransform>(), newPos, Interface.Instance.UICamera.GetComponent<Camera>(), out TestPos);

        BuildButtons.GetComponent<RectTransform>().anchoredPosition = TestPos;
        Debug.Log("set position");
        BuildButtons.GetComponent<BuildButtons>().SelectedBuildingID = BuildingID;
        BuildButtons.GetComponent<BuildButtons>().SelectedPlaceID = PlaceID;
        BuildButtons.GetComponent<BuildButtons>().IsUnique = isUnique;
        // A level above 0 shows the built mode; otherwise the level label is forced to "0".
        if (CapitalController.Instance.CheckBuildingLevel(BuildingID, CurrentPlaceID, isUnique) > 0)
        {
            BuildButtons.GetComponent<BuildButtons>().SetMode(BuildWindowMode.Builded);
        }
        else
        {
            BuildButtons.GetComponent<BuildButtons>().LevelLabel.text = "0";
            BuildButtons.GetComponent<BuildButtons>().SetMode(BuildWindowMode.NotBuilded);
        }

        BuildButtons.SetActive(true);

        BuildButtons.GetComponent<BuildButtons>().UpdateInfo();
    }
    
    /// <summary>
    /// z is set to -10 before clamping. NavigationEnd gets the same 0.7 s as the move, so Update's
    /// clamp and OnScroll stay out of it until it ends.
    /// </summary>
    public void FocusOnPosition(Vector3 pos)
    {
        pos.z = -10;
        Vector3 newPos = NormalizePos(pos);
        NavigationEnd = Time.time + 0.7f;
        CapitalCamera.transform.localPositionTo(0.7f, newPos);
    }

    /// <summary>
    /// Keeps a panel of BuildPanelWidth by BuildPanelHeight, centred at newPos, inside the screen.
    /// On a 1280-wide screen with width 792 and x 1100, 1100+396 exceeds 1280, so x becomes 884.
    /// The vertical clamps also add BuildWindowOffsetY.
    /// </summary>
    Vector3 CorrectWindowPosition(Vector3 newPos)
    {
        if (newPos.x + BuildPanelWidth * 0.5f > Screen.width)
        {
            newPos.x = Screen.width - (BuildPanelWidth * 0.5f);
        }
        if (newPos.x - BuildPanelWidth * 0.5f < 0)
        {
            newPos.x = (BuildPanelWidth * 0.5f);
        }

        if (newPos.y + BuildPanelHeight * 0.5f > Screen.height)
        {
            newPos.y = Screen.height - (BuildPanelHeight * 0.5f) + BuildWindowOffsetY;
        }

        if (newPos.y - BuildPanelHeight * 0.5f < 0)
        {
            newPos.y = (BuildPanelHeight * 0.5f) + BuildWindowOffsetY;
        }

        return newPos;
    }

    public void UpdateBuildingWindow()
    {
        Vector3 ScreenPos = CapitalCamera.WorldToScreenPoint(SelectedBuildingPos);
        float CameraPosX = Screen.width / 2f;
        float CameraPosY = Screen.height / 2f;

        Vector3 newPos = new Vector3(ScreenPos.x - CameraPosX, ScreenPos.y - CameraPosY);

        if (!TutorialEngine.InProgress)
        {
            newPos = CorrectWindowPosition(newPos);
        }

        Vector3 NewPos;

    }

    /// <summary>
    /// Hides the panel, clears the shared flag and cancels tutorial steps, whichever way the panel
    /// was closed.
    /// </summary>
    public void CloseBuildingButtons()
    {
        BuildButtons.SetActive(false);
        OpenBuildButtons = false;

        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, 1, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_CAPITAL, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 1, AdditionalTutor.CHECK_TYPE.CANCEL);
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 2, AdditionalTutor.CHECK_TYPE.CANCEL);
    }

    public GameObject BuildButton;
    public GameObject FastButton;
    public GameObject UpgradeButton;

    /// <summary>
    /// Pool used by BuildingEndFXRequest; its size caps how many finish effects play at once.
    /// </summary>
    public BuildEndFX[] BuildEndFxPool;

    public CapitalBuildingObject BarrackObject;
    public CapitalBuildingObject AcademyObject;
    public CapitalBuildingObject CityHallObject;

    /// <summary>
    /// World position of the building whose panel was opened last.
    /// </summary>
    public Vector3 SelectedBuildingPos = Vector3.zero;
}
