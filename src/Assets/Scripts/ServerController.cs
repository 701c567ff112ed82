/// <summary>
/// Server Controller
/// Server work module. This module is responsible for all logic server.
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Net.Sockets;
using System.Net;
using UnityEngine.SocialPlatforms;
using ServerStatus = Enums.ServerStatus;


#region Server Types

/// <summary>
/// Carries all client–server traffic in one MonoBehaviour. Each game action builds a Message whose
/// first field is cmd_id, marks that command busy in CommandFlags, and starts the Request
/// coroutine. Request posts the form to ServerURL and hands the reply text to a matching handler.
/// The handler clears the busy flag, runs CheckError, parses the JSON with SimpleJSON into
/// OnlineBuffer and the other controllers, and raises the static Action events so UI code can
/// refresh. Startup runs in a fixed order: the hi handshake, static and language loading,
/// game-service sign-in, then login or registration.
/// </summary>
[Serializable]
public class ServerController : MonoBehaviour
{
    /// <summary>
    /// Set by the first ServerController to run Awake. Later instances leave it unchanged and skip
    /// their own setup, so every other class reaches the instance that resolved the components and
    /// the server address.
    /// </summary>
    public static ServerController Instance;
    private const string SIMPLE_LOGIN = "simple";
    private const string GAME_SERVICE_LOGIN = "game_service";
    /// <summary>
    /// Raised by SearchClanWarOk just before it asks for clan war status. ClanWarUpdateOk consumes
    /// it once: it requests the war list and lowers the flag, so the list is fetched after joining
    /// a war but not on routine status updates.
    /// </summary>
    private bool NewClanJoin;
    /// <summary>
    /// Cast to int and used as the index into both IPv6_URL and IPv4_URL. Both arrays have two
    /// entries, so the value must be 0 or 1 or CurIP throws IndexOutOfRangeException.
    /// </summary>
    public ServerURLType serverType;
    /// <summary>
    /// Base address for every request. Request posts forms to it directly, and the language and
    /// static downloads append their relative paths to it. It is fixed once in Awake and is not
    /// re-resolved on reconnect.
    /// </summary>
    public static string ServerURL;


    /// <summary>
    /// Sent with the hi command. A reply with error id 101 makes HandleError show the update
    /// dialogue instead of continuing startup.
    /// </summary>
    [SerializeField] private string ClientVersion = "4";
    /// <summary>
    /// Sent with hi and refreshed from serverLoader at the start of each Connect. Error 102 starts
    /// a static download, and LoadStaticOKZip stores the version of the installed file here before
    /// reconnecting.
    /// </summary>
    private string StaticVersion = "1";
    /// <summary>
    /// Read from PlayerPrefs in Connect, defaulting to "0", and rewritten by ParseLanguage from the
    /// downloaded file's locale_version. Error 104 triggers a fresh language download and another
    /// Connect.
    /// </summary>
    private string LocaleVersion = "1";
    /// <summary>
    /// Empty until LoginOk stores the auth_key from the login reply. Every command sent after login
    /// includes it, so authenticated commands need a completed login first.
    /// </summary>
    private static string AuthKey = string.Empty;
    /// <summary>
    /// Sent only with the commands that run before an auth key exists: hi, the register and login
    /// variants, ping, and the hardware-id commands.
    /// </summary>
    private string SecurityKey = "YOUR_SECURITY_KEY";
    private string UserName = "Cynenex";
    /// <summary>
    /// Static so other classes can read it. It is set by the fake, stored-id, registration or
    /// hardware-id paths, and sent as user_id with every authenticated command.
    /// </summary>
    public static int UserID;
    /// <summary>
    /// Holds Social.localUser.id once the game-service route is used. After a registration it is
    /// stored in PlayerPrefs as android_id and copied to LoaderController; GetServiceID returns it.
    /// </summary>
    private string gameServiceID = string.Empty;

    private string StaticPath = "/bin/static.json";
    /// <summary>
    /// Relative path of the compressed static data; LoadStaticFileZip appends it and a time query
    /// to ServerURL.
    /// </summary>
    private string ServerStaticPathZip = "/bin/static.zip";

    /// <summary>
    /// LoadLanguageFile replaces the &lt;x&gt; placeholder with the locale key to form the download
    /// path.
    /// </summary>
    private static string LocalizationPath = "/bin/locale/<x>.json";
    /// <summary>
    /// Locale key of the language that is loaded or being loaded. It is set in Start,
    /// ChangeLocalization and LoadLanguageFile. ConnectOk compares it with the key for the current
    /// language to decide whether phrases cached in PlayerPrefs may be reused.
    /// </summary>
    public static string LocalizationKey = string.Empty;
    /// <summary>
    /// Becomes true once phrases have been handed to TextController, either from PlayerPrefs or
    /// from a download. While it is set, LoadLanguageData returns true at once without reading
    /// storage.
    /// </summary>
    private static bool LanguageLoaded = false;

    /// <summary>
    /// Raised by ConnectOk once the static data has parsed without an exception, before language
    /// handling starts.
    /// </summary>
    public static Action OnStaticLoaded;
    /// <summary>
    /// Will be called when static is parsed.
    /// </summary>
    public static Action OnStaticParsed;
    /// <summary>
    /// Will be called when login received.
    /// </summary>
    public static Action OnLoginFinished;
    /// <summary>
    /// Will be called when user updated events.
    /// </summary>
    public static Action OnEventsUpdate;
    /// <summary>
    /// Will be called when user updated science.
    /// </summary>
    public static Action OnScienceUpdate;
    /// <summary>
    /// Will be called when user updated war science.
    /// </summary>
    public static Action OnWarScienceUpdate;
    /// <summary>
    /// Will be called when user updated league.
    /// </summary>
    public static Action OnLeagueUpdate;
    /// <summary>
    /// Will be called when user updated clan placeholder.
    /// </summary>
    public static Action OnClanUpdate;
    /// <summary>
    /// Will be called when user updated clan list.
    /// </summary>
    public static Action OnClanListUpdate;
    /// <summary>
    /// Will be called when user updated clan search.
    /// </summary>
    public static Action OnClanSearchUpdate;
    /// <summary>
    /// Will be called when user updated Class info.
    /// </summary>
    public static Action OnClassUpdate;
    /// <summary>
    /// Will be called when user updated Hero info.
    /// </summary>
    public static Action OnHeroUpgrade;
    /// <summary>
    /// Will be called when clan member promoted or demoted.
    /// </summary>
    public static Action OnTeamChange;
    /// <summary>
    /// Will be called when used localisation.
    /// </summary>
    public static Action OnLanguageChange;
    /// <summary>
    /// Will be called when user updated task.
    /// </summary>
    public static Action OnTaskUpdate;
    /// <summary>
    /// Will be called when quest was finished.
    /// </summary>
    public static Action OnEventFinish;
    /// <summary>
    /// Will be called when building complete.
    /// </summary>
    public static Action OnBuildingUpdate;
    /// <summary>
    /// Will be called when island selected.
    /// </summary>
    public static Action OnIslandChange;
    /// <summary>
    /// Will be called when clan war is updated.
    /// </summary>
    public static Action OnClanWarUpdate;
    /// <summary>
    /// Will be called when event packs is loaded.
    /// </summary>
    public static Action OnEventLoaded;
    /// <summary>
    /// Will be called when user updated premium unit hire.
    /// </summary>
    public static Action OnPremiumUpdate;
    /// <summary>
    /// Will be called when clan war updated.
    /// </summary>
    public static Action OnClanWarListUpdate;
    /// <summary>
    /// Will be called when map task recieved.
    /// </summary>
    public static Action OnMapUpdated;
    /// <summary>
    /// Will be called when other player profile are loaded.
    /// </summary>
    public static Action OnClanProfileLoaded;

    #region Capital Actions

    /// <summary>
    /// Will be called when capital task completed.
    /// </summary>
    public static Action OnCapitalUpdate;
    /// <summary>
    /// Will be called when capital building was built.
    /// </summary>
    public static Action OnCapitalBuildFinish;
    /// <summary>
    /// Will be called when capital building was upgraded.
    /// </summary>
    public static Action OnCapitalUpdateFinish;
    #endregion

    #region Unit Actions

    /// <summary>
    /// Will be called when unit was upgraded.
    /// </summary>
    public static Action OnUnitUpgrade;
    /// <summary>
    /// Will be called when unit hire started.
    /// </summary>
    public static Action<int> OnUnitHireStart;
    /// <summary>
    /// Will be called when unit hire ended.
    /// </summary>
    public static Action OnUnitHireEnd;
    /// <summary>
    /// Will be called when unit hire was interrupted.
    /// </summary>
    public static Action OnUnitHireStop;
    /// <summary>
    /// Will be called when unit was removed on market.
    /// </summary>
    public static Action OnUnitRemove;
    #endregion

    /// <summary>
    /// Will be called on unit instant hire.
    /// </summary>
    public static Action OnUnitInstantHireEnd;

    /// <summary>
    /// Will be called whene quest update is recieved.
    /// </summary>
    public static Action OnQuestUpdate;

    /// <summary>
    /// Will be called whene magic update is recieved.
    /// </summary>
    public static Action OnMagicUpdate;
    /// <summary>
    /// Will be called whene magic is selected.
    /// </summary>
    public static Action OnMagicSelect;

    /// <summary>
    /// Raised after SearchRushOpponentOK has stored the opponent model, the four reputation values
    /// and the gold limit.
    /// </summary>
    public static Action OnRushSearch;
    /// <summary>
    /// Raised after LoadRushOK has parsed the rush list into OnlineBuffer.
    /// </summary>
    public static Action OnRushLoaded;
    /// <summary>
    /// Raised after ExpeditionBuyCommanderCB has parsed the updated commander list, before the
    /// general update.
    /// </summary>
    public static Action OnCommanderBought;

    /// <summary>
    /// RushRatingOK calls this directly rather than through InvokeSafe, so a handler has to be
    /// attached before RushRating is used. It receives the users parsed from users_list.
    /// </summary>
    public static Action<RushRatingUser[]> OnRushRatingUpdate;

    /// <summary>
    /// Top Actions
    /// </summary>
    public static Action OnTopListUpdate;
    /// <summary>
    /// Set in ConnectOk when the static data is ready and OnStaticLoaded has at least one
    /// subscriber.
    /// </summary>
    public static bool StaticLoaded;
    /// <summary>
    /// Moves to Connected after a good hi reply and to Registered after either kind of registration
    /// succeeds.
    /// </summary>
    ServerStatus status = ServerStatus.Disconnected;

    /// <summary>
    /// StartStoryline activates this object and starts its step; SetIslandOk calls StartStoryline
    /// when an island checkpoint is reached.
    /// </summary>
    [SerializeField] StorylineController storylineController;   

    /// <summary>
    /// When true, BeginLogin skips the game-service and stored-id handling and logs in with
    /// FakeUserID.
    /// </summary>
    public bool FakeID = true;
    /// <summary>
    /// Parsed with int.Parse when FakeID is set, so it must be a decimal integer or
    /// BeginLoginSimpleID throws FormatException.
    /// </summary>
    public string FakeUserID = "0";

    /// <summary>
    /// Last city model parsed from a capture reply. FinishCityCaptureOk reads its Type to decide
    /// whether the storyline should wait.
    /// </summary>
    private CityBalance AttackCity;
    /// <summary>
    /// Progress of the startup handshake. ParseLanguage checks for ConnectOk to decide whether a
    /// finished download continues startup or only announces a language change.
    /// </summary>
    private LoginState LoginStatus;
    private System.Diagnostics.Stopwatch SpeedTimer;

    /// <summary>
    /// Sibling component fetched in Awake. It reports the cached static version, lets StaticData
    /// parse the cached file, replaces the file after a download and deletes it after a failed
    /// parse.
    /// </summary>
    private ServerLoaderController serverLoader;
    [HideInInspector]
    public StaticData staticParser;

    /// <summary>
    /// Two candidate addresses per list, indexed by serverType. Awake probes the IPv6 entry for the
    /// chosen type and uses the IPv6 list only if that probe connects; otherwise it uses the IPv4
    /// list.
    /// </summary>
    public readonly string[] IPv6_URL =  { "http://[::ffff:203.0.113.10]", "http://203.0.113.20"};
    public readonly string[] IPv4_URL = { "http://203.0.113.10", "http://203.0.113.20" };

    /// <summary>
    /// Current IP recieved from system
    /// </summary>
    public string CurIP(bool isIPv6 = false)
    {
        // An address from ServerAddress wins. Otherwise the entry for serverType comes from the
        // list chosen by isIPv6, which Awake derives from CheckIPType.
        return ServerAddress ?? (isIPv6 ? IPv6_URL[(int)serverType] : IPv4_URL[(int)serverType]);
    }

    /// <summary>The server address setting (WARSPIRIT_SERVER_URL): when set, no fixed address is contacted.</summary>
    public static string ServerAddress
    {
        // Environment.GetEnvironmentVariable returns null when the variable is unset, which lets
        // the ?? in CurIP and Awake fall through to the built-in lists.
        get { return Environment.GetEnvironmentVariable("WARSPIRIT_SERVER_URL"); }
    }

	public static string AppMarketUrl { 
		get { 
			return "https://play.google.com/store/apps/details?id=com.Telrara.WarSpirit";

		} 
	}

	/// <summary>
	/// Runs on every instance before Start, but only the first instance becomes Instance and
	/// resolves its components, the stored language and the server address.
	/// </summary>
	void Awake()
    {
        // Keeps the device screen on for the whole session, including loading.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (Instance == null)
        {
            Instance = this;
            serverLoader = GetComponent<ServerLoaderController>();
            staticParser = GetComponent<StaticData>();

            // PlayerPrefs.GetInt returns the supplied default 0 when no code was saved, and 0 is
            // then treated as unset below.
            MainController.CurrentLanguage = PlayerPrefs.GetInt("LocalizationCode", 0);

            // When ServerAddress is set, ?? skips CheckIPType, so no probe socket is opened.
            // Otherwise the blocking probe runs here on the main thread, before the first frame.
            ServerURL = ServerAddress ?? CurIP(CheckIPType(IPv6_URL[(int)serverType]));

            // Code 0 means nothing stored yet, so the device language decides;
            // DefineSystemLanguage returns 1 or 2.
            if (MainController.CurrentLanguage == 0)
            {
                MainController.CurrentLanguage = DefineSystemLanguage();
            }
        }
    }
    /// <summary>
    /// Registers two cheats on keys 1 and 2 that set time scale to 1 and 5. It then resolves the
    /// locale key for the language that Awake chose.
    /// </summary>
    void Start()
    {
		CheatManager.Instance.AddCheat("Time x1", KeyCode.Alpha1, () => Time.timeScale = 1f);
		CheatManager.Instance.AddCheat("Time x5", KeyCode.Alpha2, () => Time.timeScale = 5f);

        // Start runs after Awake, so CurrentLanguage already holds a stored or system language
        // here. ConnectOk later compares against this key to detect a language change.
        LocalizationKey = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
    }
    public static bool CheckIPType(string adress)
    {
        // Only the scheme prefix is removed, so the remainder must be something IPAddress.Parse
        // accepts. A parse failure throws out of this method, because the parse is outside the
        // try.
        var ip = adress.Replace("http://", string.Empty);
        var ep = new IPEndPoint(IPAddress.Parse(ip), 80);
        var socket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            // Socket.Connect blocks the calling thread until the connection is made or fails.
            socket.Connect(ep);
        }
        catch (Exception)
        {
            return false;
        }
        socket.Close();
        return true;
    }

    /// <summary>
    /// Connects to the server.
    /// </summary>
    public void Connect()
    {
        // Starts the handshake. The hi command reports the client, static and locale versions, and
        // the server can answer with an error id when one is out of date. HandleError then
        // downloads newer data, and the download handler calls Connect again.
        LoaderController.LoadingStep = 1;
        SetCommandFlag("hi", true);
        LoginStatus = LoginState.ConnectStart;
        // Re-read on every call, so a reconnect after a static download reports the version of the
        // file just installed.
        StaticVersion = serverLoader.GetStaticVersion();
       

        LogController.Log("static version: " + StaticVersion, LogController.LogType.Info);
        // "0" is sent when no language file has been stored yet.
        LocaleVersion = PlayerPrefs.GetString("LocaleVersion", "0");

        var m = new Message();
        m.Add("cmd_id", "hi");
        m.Add("client_version", ClientVersion);
        m.Add("static_version", StaticVersion);
        m.Add("locale_version", LocaleVersion);
        m.Add("security_key", SecurityKey);


        // hi is not checked with IsCommandReady, so each Connect call sends its own request even
        // if one is already pending.
        StartCoroutine(Request(m, (res) => ConnectOk(res)));
    }
    /// <summary>
    /// Connects the ok.
    /// </summary>
    /// <param name="result">Result.</param>

    void ConnectOk(string result)
    {
        // Handles the hi reply. On success it records server time, parses the cached static data,
        // and then either reuses stored phrases or starts a language download. Game-service
        // sign-in follows at once when the language is ready; otherwise ParseLanguage starts it
        // when the download ends.
        LoaderController.Instance.StartStage(LoaderController.LoadStages.CONNECT_SUCCESS);
        LogController.Log("Connect OK", LogController.LogType.Info);
        LogController.Log(result, LogController.LogType.Info);
        LoginStatus = LoginState.ConnectOk;
        SetCommandFlag("hi", false);
        LoaderController.LoadingStep = 2;
        // On an error reply CheckError has already dispatched HandleError, which may start a
        // static or language download that calls Connect again, so nothing further happens here.
        if (!CheckError(result))
        {
            TimeController.ServerTime = ParseAnswer(result).timestamp;
            status = ServerStatus.Connected;
            LoaderController.Instance.StartStage(LoaderController.LoadStages.READ_SATIC);

            try
            {
                // A damaged or incompatible cached static file throws out of ParseStatic.
                staticParser.ParseStatic(serverLoader);
            }
            catch (Exception e)
            {
                LogController.Log("Static cant parse!\n" + e, LogController.LogType.Exception);
                // The stored version is reset to "0" and the cached file deleted, so the next hi
                // reports version 0 and the damaged file is not parsed again. The return leaves
                // the rest of startup to the new Connect.
                StaticVersion = "0";
                PlayerPrefs.SetString("StaticVersion", StaticVersion);
                serverLoader.DeleteStaticFile();
                Connect();
                return;
            }
            
            // Subscribers are told only after a successful parse; the static-loaded flag is raised
            // together with them.
            if (OnStaticLoaded != null)
            {
                StaticLoaded = true;
                OnStaticLoaded();
                
            }

            // Key for the language chosen now. It differs from LocalizationKey only if the
            // language changed since Start; the stored phrases then belong to another language and
            // are not reused.
            string LanguageConfigKey = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
            
            // && short-circuits, so LoadLanguageData touches PlayerPrefs only when the keys match.
            if (LanguageConfigKey == LocalizationKey && LoadLanguageData())
            {
                LanguageLoaded = true;
                LogController.Log("Language succesfuly loaded from PlayerPrefs. No need to update", LogController.LogType.Info);
            }

             

            // ChangeLocalization only starts a coroutine, so LanguageLoaded is still false at the
            // check below and game-service sign-in is skipped here. ParseLanguage calls
            // TryConnectToGameService once the file arrives, because LoginStatus is still
            // ConnectOk at that point.
            if (!LanguageLoaded)
            {
                LanguageLoaded = false;
                LogController.Log("Start Change Localization to" + MainController.CurrentLanguage, LogController.LogType.Info);
                ChangeLocalization(MainController.CurrentLanguage);
                
            }
            
            LogController.Log("Language loaded", LogController.LogType.Info);
            
            if (LanguageLoaded)
            {
                TryConnectToGameService();
            }
            else
                LogController.Log("Language Not Loaded", LogController.LogType.Info);

            LoaderController.LoadingStep = 6;
        }
    }
    public string GetServiceID() { return gameServiceID; }

    /// <summary>
    /// Hands over to GameServiceController for platform sign-in. It is called from ConnectOk when
    /// phrases were cached, or from ParseLanguage when they had to be downloaded, so it runs once
    /// per startup path.
    /// </summary>
    public void TryConnectToGameService()
    {
        LoaderController.LoadingStep = 5;
        LogController.Log("Google Play Login", LogController.LogType.Info);
        GameServiceController._instance.LoginToGameService();
    }

    
    /// <summary>
    /// Connects-phase2.
    /// </summary>
    public void ConnectPhase2()
    {
        // Second half of startup. It marks login as started and lets BeginLogin choose the account
        // route.
        LoginStatus = LoginState.LoginStart;
        BeginLogin();
        LoaderController.LoadingStep = 7;
    }

    public void BeginLogin()
    {
        // With FakeID set, the fixed test id is used. Otherwise CheckAndLoadGameServiceID chooses
        // between game-service login, game-service registration and the stored simple id.
        LoaderController.Instance.StartStage(LoaderController.LoadStages.LOGIN_TO_ACCOUNT);
		if (FakeID)
        {
			BeginLoginSimpleID ();
		}
        else
        {
            CheckAndLoadGameServiceID();
        }
          
    }


    private void CheckAndLoadGameServiceID()
    {
        // A non-empty platform user id means sign-in produced an identity. An empty one falls back
        // to the simple id route.
        if (Social.localUser.id!= string.Empty)
        {
            gameServiceID = Social.localUser.id;

            // A stored android_id means this device registered through the game service before.
            // Login then uses that stored value, not the current platform id.
            if (PlayerPrefs.HasKey("android_id"))
            {
                string android_id = PlayerPrefs.GetString("android_id");
                LoginGameService(android_id, "android_id", "login_android");
            }
            else
            {
                // Set before RegisterGameService, which sends it as the cmd_id.
                lastRegisterCommand = "register_android";
                RegisterGameService();
            }
        }
        else
        {
            BeginLoginSimpleID();
        }
    }

    public bool GetPlayerPrefsUserID() {
        // Loads the stored user_id into UserID and reports whether one existed. int.Parse throws
        // if the stored text is not an integer. When nothing is stored, UserID keeps its previous
        // value.
        if (PlayerPrefs.HasKey("user_id")) {
            UserID = int.Parse(PlayerPrefs.GetString("user_id"));
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Shared by the login variants. idType names the form field that carries ID, and loginCommand
    /// is remembered so LoginOk can clear the matching busy flag.
    /// </summary>
    public void LoginGameService(string ID,string idType,string loginCommand) {
        lastLoginCommand = loginCommand;
        SetCommandFlag(lastLoginCommand, true);
        var m = new Message();
        m.Add("cmd_id", loginCommand);
        m.Add(idType, ID);
        m.Add("security_key", SecurityKey);
        m.Add("platform", 1);

        StartCoroutine(Request(m, (res) => LoginOk(res)));
    }

    private string lastLoginCommand = "login";
    private string lastRegisterCommand = "register";

    /// <summary>
    /// Registers the simple.
    /// </summary>
    public void RegisterGameService()
    {
        // Fills UserID from PlayerPrefs when a value is stored, so an existing account id is sent
        // along with the platform id. If none is stored, the current UserID value is sent.
        GetPlayerPrefsUserID();

        var m = new Message();
        m.Add("cmd_id", lastRegisterCommand);
        // Read again here, so the id sent is the one saved to PlayerPrefs on success.
        gameServiceID = Social.localUser.id;
        m.Add("android_id", gameServiceID);
        m.Add("security_key", SecurityKey);
        m.Add("user_id", UserID);
        StartCoroutine(Request(m, (res) => RegisterGameServiceOK(res)));
    }
    private void RegisterGameServiceOK(string result)
    {
        if (!CheckError(result))
        {
            var answ = ParseRegister(result);
            TimeController.ServerTime = answ.timestamp;
            // Only a positive id is accepted. Otherwise nothing is stored and no login follows, so
            // startup waits at this point.
            if (answ.user_id > 0)
            {
                LogController.Log("RegisterGameServiceOK: " + answ.user_id, LogController.LogType.Info);
                UserID = answ.user_id;
                status = ServerStatus.Registered;
                string user_id_str = UserID.ToString();
                // Both ids are persisted, so on the next start CheckAndLoadGameServiceID goes
                // straight to login_android.
                PlayerPrefs.SetString("user_id", user_id_str);
                PlayerPrefs.SetString("android_id", gameServiceID);
                LoaderController.UserServiceID = gameServiceID;

                LoginGameService(gameServiceID, "android_id", "login_android");
            }
        }
    }
    /// <summary>
    /// Registers the simple.
    /// </summary>
    void BeginLoginSimpleID() {
		// Without FakeID, a stored user id is used to log in, and a missing one registers a new
		// account first. With FakeID the fixed id is parsed and used directly.
		if (!FakeID)
        {
            if (GetPlayerPrefsUserID())
            {
				LoginSimple(UserID);
            }
            else
			{
                RegisterSimple();
            }
		} else {
			UserID = int.Parse (FakeUserID);
		    LoginSimple (UserID);
		}
    }

    public void LoginSimple(int ID) {
        // Setting lastLoginCommand here lets LoginOk clear the login flag rather than a
        // game-service one.
        lastLoginCommand = "login";
        SetCommandFlag(lastLoginCommand, true);
        var m = new Message();
        m.Add("cmd_id", "login");
        m.Add("user_id", ID.ToString());
        m.Add("security_key", SecurityKey);
        m.Add("platform", 1);

        LogController.Log("login user_id: " + ID, LogController.LogType.Info);
        StartCoroutine(Request(m, (res) => LoginOk(res)));
    }

    /// <summary>
    /// Logins the ok.
    /// </summary>
    /// <param name="result">Result.</param>
    public void LoginOk(string result)
    {
        // Handles every login reply: simple, game-service and hardware-id. It stores server time
        // and the auth key, loads the full game state into OnlineBuffer, and then refreshes
        // league, chat, language and map data. It also preloads the current island and every
        // available quest group. The loaded state must come first, because each event raised
        // afterwards reads it.
        LoaderController.LoadingStep = 8;
        // LoginStatus leaves ConnectOk here, so a later ParseLanguage raises OnLanguageChange
        // instead of starting game-service sign-in again.
        LoginStatus = LoginState.LoginOk;
        SetCommandFlag(lastLoginCommand, false);

        if (!CheckError(result)) {
            LogController.Log(result, LogController.LogType.Info);
            var sn = JSONNode.Parse(result);
            TimeController.ServerTime = sn["timestamp"].AsInt;
            // Every authenticated command sends this key, so none of them can succeed before this
            // line has run.
            AuthKey = sn["auth_key"];
            var GameState = sn["gamestate"];

            LoaderController.LoadingStep = 9;
            // The whole game state is parsed before any event below is raised, so subscribers see
            // the new data.
            OnlineBuffer.Instance.ParseLoginData(GameState);
            LoaderController.LoadingStep = 10;
            OnLeagueUpdate.InvokeSafe();
            UpdateChat();
            ChatController.Instance.UpdateChatUI();
            OnLanguageChange.InvokeSafe(); //Must be before OnLoginFinished

            OnLoginFinished.InvokeSafe();

            

            // Builds the map for Player.IslandID, which the game state just set, before the map
            // events below.
            LoadMap();

          

            OnlineBuffer.Instance.InvokeMapUpdate();
            MapController.Instance.MapLoaded = false;
            OnMapUpdated.InvokeSafe();
            // Quest groups are numbered from 1. With three available groups this preloads quest_1,
            // quest_2 and quest_3 after the island bundle.
            PreloadIsland(Player.IslandID);
            int groupCount = BalanceController.Instance.GetAvaliableQuestGroupCount();
            for (int i = 1; i <= groupCount; i++)
            {
                PreloadQuestGroup(i);
            }

			// A player with an empty name gets a random one from TextController, sent through
			// SetUserName. If TextController has no random name, none is set.
			if (Player._Name == String.Empty) {
                var randomName = TextController.Instance.GetRandomName();
                if (randomName != null) {
                    SetUserName(randomName);
                }
			}

            // Clan war status is requested only when the player belongs to a clan with a positive
            // id.
            if (ClanController.Instance.ClanID > 0)
            {
                ClanWarUpdate(ClanController.Instance.ClanID);
            }

            
        }
              
        // Sent after every login reply, successful or not, since it lies outside the error check.
        AnalyticHelper.SendEvent("Login", new System.Collections.Generic.Dictionary<string, string>());
    }
    /// <summary>
    /// Registers the simple.
    /// </summary>
    public void RegisterSimple()
    {
        // Creates an account with only the security key. RegisterOk stores the returned user_id
        // and logs in with it.
        SetCommandFlag("register", true);
        var m = new Message();
        m.Add("cmd_id", "register");
        m.Add("security_key", SecurityKey);
        StartCoroutine(Request(m, (res) => RegisterOk(res)));
    }
    /// <summary>
    /// Registers the ok.
    /// </summary>
    /// <param name="result">Result.</param>
    void RegisterOk(string result)
    {
        SetCommandFlag("register", false);
        if (!CheckError(result))
        {
            LogController.Log(result, LogController.LogType.Info);
            var answ = ParseRegister(result);
            TimeController.ServerTime = answ.timestamp;
            // Accepts zero as well as positive ids, unlike RegisterGameServiceOK, which requires a
            // positive one.
            if (answ.user_id >= 0)
            {
                UserID = answ.user_id;
                status = ServerStatus.Registered;
                // Stored as text, the form GetPlayerPrefsUserID parses on the next start.
                PlayerPrefs.SetString("user_id", string.Empty + UserID);
                LoginSimple(UserID);
            }
        }
    }
    /// <summary>
    /// Changes the localization.
    /// </summary>
    /// <param name="code">Code.</param>

    public void ChangeLocalization(int code)
    {
        // Switches the active locale key for a language code and downloads that language's file.
        // ParseLanguage applies it when the download completes.
        var s = Storage.Instance.GetLanguageKey(code);
        LocalizationKey = s;
        SetNewLanguage();
    }
    /// <summary>
    /// Sets new language.
    /// </summary>
    public void SetNewLanguage()
    {
        // The coroutine reports download progress to the loader and passes the file text to
        // ParseLanguage.
        StartCoroutine(LoadLanguageFile((res) => ParseLanguage(res)));
    }

    public void StartStoryline()
    {
        // The storyline object is activated before its step starts.
        storylineController.gameObject.SetActive(true);
        storylineController.StartStep();
    }

    /// <summary>
    /// Parses the language.
    /// </summary>
    /// <param name="text">Text.</param>
    public void ParseLanguage(string text)
    {
        
       
        // An empty response changes nothing: no language code is saved and startup does not
        // continue from here.
        if (text.Length > 0)
        {
            // The language code is saved before the file is validated, so it is stored even when
            // the file turns out empty or malformed.
            PlayerPrefs.SetInt("LocalizationCode", MainController.CurrentLanguage);
            if (!string.IsNullOrEmpty(text))
            {
                var sn = JSONNode.Parse(text);
                if (sn != null)
                {

                    var PhrasesNode = sn["phrases"];
                    // A file counts as valid only with a non-empty phrases node. Only then is the
                    // raw text cached for LoadLanguageData and the locale version saved for the
                    // next hi.
                    if (sn != null && PhrasesNode != null && PhrasesNode.Count > 0)
                    {
                        LogController.Log("Language Data Updated: " + LocalizationKey, LogController.LogType.Info);
                        PlayerPrefs.SetString("LanguageData", text);
                        LocaleVersion = sn["locale_version"];
                        PlayerPrefs.SetString("LocaleVersion", LocaleVersion);
                        TextController.Instance.ParseLanguageFile(PhrasesNode);
                        LanguageLoaded = true;
                    }
                    else
                        LogController.BugReport("Localization file is empty:" + LocalizationKey);
                }
                else
                    LogController.BugReport("Locale load file error: " + text);
            }
            else
                LogController.BugReport("Localization loading failed");
            // During startup, with LoginStatus still ConnectOk, this continues to game-service
            // sign-in. Otherwise the change is announced to the UI. Both branches run whether or
            // not the file was accepted.
            if (LoginStatus == LoginState.ConnectOk)
            {
                TryConnectToGameService();
            }
            else
            OnLanguageChange.InvokeSafe();
		}
    }
    public IEnumerator LoadLanguageFile(Action<string> callback)
    {

        // With no key chosen yet, the device language decides, and its code is saved so later
        // starts reuse it.
        if (LocalizationKey.Length == 0)
        {
            MainController.CurrentLanguage = DefineSystemLanguage();
            var s = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
            LocalizationKey = s;
            PlayerPrefs.SetInt("LocalizationCode", MainController.CurrentLanguage);
        }
        // The key IR is requested under the file name IQ; every other key uses its own name.
        string localeKey = LocalizationKey == "IR" ? "IQ" : LocalizationKey;
        // Example: key KK gives /bin/locale/KK.json. With server time T, the request goes to
        // ServerURL + /bin/locale/KK.json?T.
        string localization_url = LocalizationPath.Replace("<x>", localeKey);
        var request =
        new WWW(ServerURL + localization_url+ "?" + TimeController.ServerTime);

        // Polls once per frame to feed the loader's progress display until the transfer completes.
        while (!request.isDone)
        {
            LoaderController.Instance.SetFileLoadStatus(request.progress);
            yield return null;
        }
        LoaderController.Instance.EndFileLoad();

        // The request is already done here, so this yield resumes promptly. The callback then
        // receives the body as text.
        yield return request;
        callback(request.text);
    }
    /// <summary>
    /// Updates the language data.
    /// </summary>
    public void UpdateLanguageData()
    {
        // Used by HandleError for error 104. It downloads the language file; LoadLanguageOK then
        // applies it and reconnects.
        StartCoroutine(LoadLanguageFile((res) => LoadLanguageOK(res)));
    }
    /// <summary>
    /// Loads the language ok.
    /// </summary>
    /// <param name="text">Text.</param>
    public void LoadLanguageOK(string text)
    {
        // Forces ParseLanguage down its OnLanguageChange branch so it does not start game-service
        // sign-in. Connect then repeats hi with the locale version ParseLanguage just saved.
        LoginStatus = LoginState.ConnectStart;
        ParseLanguage(text);
        Connect();
    }
    /// <summary>
    /// Loads the language data.
    /// </summary>
    /// <returns><c>true</c>, if language data was loaded, <c>false</c> otherwise.</returns>
    public bool LoadLanguageData()
    {

        // Restores phrases cached by ParseLanguage. It returns true when they were applied or were
        // already loaded, and false when no stored data is found or its phrases list is empty.
        if (!LanguageLoaded)
        {
            // Unity's GetString without a default returns an empty string when the key is absent.
            string languageData = PlayerPrefs.GetString("LanguageData");
            LogController.Log("Try get stored language data", LogController.LogType.Info);
            if (languageData != null)
            {   
                var sn = JSONNode.Parse(languageData);
                if (sn != null)
                {
                    if (sn["phrases"] != null)
                    {
                        var phrases = sn["phrases"];
                        if (phrases.Count > 0)
                        {
                            LogController.Log("Try parse language file", LogController.LogType.Info);
                            TextController.Instance.ParseLanguageFile(phrases);
                        }
                        else
                        {
                            LogController.Log("Localization Data is Empty", LogController.LogType.Info);
                            return false;
                        }
                    }
                }
                else
                {

                    LogController.Log("Localization file is empty", LogController.LogType.Info);
                    return false;
                }
            }
            else
            {

                LogController.Log("Localization file not finded", LogController.LogType.Info);
                return false;

            }
        }
        return true;
    }
    /// <summary>
    /// Checks the error.
    /// </summary>
    /// <returns><c>true</c>, if error was checked, <c>false</c> otherwise.</returns>
    /// <param name="message">Message.</param>
    public bool CheckError(string message)
    {
        // Detects a failure by plain text search for "status":"error" written without spaces; a
        // reply laid out differently counts as success. On a match the reply is reported, its id
        // is dispatched to HandleError, and true tells the caller to skip its success path.
        if ( message.Contains("\"status\":\"error\"" )) 
        {
            LogController.BugReport(message);
            // A reply without an id is dispatched as "000", which matches no HandleError case, so
            // it is only reported.
            if (message.Contains("status") && message.Contains("id"))
            {
                JSONNode jsn = JSON.Parse(message);
                string status = jsn["status"];
                string err_id = jsn["id"];
                string err_desc = jsn["description"];
                HandleError(err_id);
            }
            else
            {
                HandleError("000");
            }
            return true;
        }
        return false;
    }

    void UpdateStaticVersion(string s)
    {
      
        // Reads the version from the first field of a JSON object only: the text up to the first
        // comma plus a closing brace. Example: {"static_version":"7","x":1} becomes
        // {"static_version":"7"}. Text with no comma makes IndexOf return -1, and Substring then
        // throws.
        int num = s.IndexOf(",");
        string result = s.Substring(0, num) + "}";

        var sn = JSON.Parse(result);
        string version = sn["static_version"];
        LogController.Log("file version" + version, LogController.LogType.Info);
        // An empty version keeps the current value and leaves PlayerPrefs untouched.
        if (version.Length > 0)
        {
            StaticVersion = version;
            PlayerPrefs.SetString("StaticVersion", version);
            LogController.Log("PlayerPrefs version: " + PlayerPrefs.GetString("StaticVersion"), LogController.LogType.Info);
            StaticVersion = version;
            LogController.Log("Static Version Updated:" + StaticVersion, LogController.LogType.Info);
        }
    }

    public void UpdateStaticVersion(int s)
    {
        // Stores the version returned by serverLoader after it installs a downloaded static file.
        StaticVersion = s.ToString();
    }

    /// <summary>
    /// Updates the static data.
    /// </summary>
    public void UpdateStaticData()
    {
        // Triggered by error 102. It downloads the static archive; LoadStaticOKZip installs it and
        // reconnects.
        StartCoroutine(LoadStaticFileZip((res) => LoadStaticOKZip(res)));
    }
    /// <summary>
    /// Loads the static file zip.
    /// </summary>
    /// <returns>The static file zip.</returns>
    /// <param name="callback">Callback.</param>
    public IEnumerator LoadStaticFileZip(Action<WWW> callback)
    {
        // Server time in the query makes each URL distinct, as in LoadLanguageFile.
        WWW request =
        new WWW(ServerURL + ServerStaticPathZip + "?" + TimeController.ServerTime);
           
        // The second argument to SetFileLoadStatus is true here, unlike in the language download.
        while (!request.isDone) {
            LoaderController.Instance.SetFileLoadStatus(request.progress, true);
            yield return null;
        }

        LoaderController.Instance.EndFileLoad();
        LoaderController.Instance.StartStage(LoaderController.LoadStages.GAME_DATA_LOADED);
        yield return request;
        callback(request);
    }
    /// <summary>
    /// Loads the static ok zip.
    /// </summary>
    /// <param name="request">Request.</param>
    public void LoadStaticOKZip(WWW request)
    {
        // The download is read as text for the error check, so an error reply from the server
        // stops the install. serverLoader.UpdateStaticFile installs the data and returns the
        // version stored before Connect repeats hi.
        if (!CheckError(request.text))
        {
            UpdateStaticVersion(serverLoader.UpdateStaticFile(request));
            Connect();
        }
    }
    /// <summary>
    /// Handles the error.
    /// </summary>
    /// <param name="code">Code.</param>
    public void HandleError(string code)
    {
        // Codes not listed need no action beyond the report CheckError has already filed.
        switch (code)
        {
            case "101":
                // 101: the server wants a newer client. The update dialogue is shown and no
                // reconnect follows.
                LoaderController.Instance.ShowUpdateDialogue();
                LogController.BugReport("Need update client version, current " + ClientVersion + " server " + ServerURL);
                break;
            case "102":
                // 102 and 104 start a download whose handler calls Connect again once the new data
                // is in place.
                UpdateStaticData();
                LogController.BugReport("Need update static, current " + StaticVersion + " on server " + ServerURL);
                break;
            case "104":
                UpdateLanguageData();
                LogController.BugReport("Need update localization, current " + LocaleVersion + " on server " + ServerURL);
                break;
            case "201":
                LogController.BugReport("Player ID not finded");
                // 201: the player id was not found. While loading is below MaxSteps, the profile
                // is cleared and login restarts; after loading has finished it is only reported.
                if (LoaderController.LoadingStep < LoaderController.MaxSteps)
                {
                    LogController.BugReport("Start Registration");
                    RestartGame();
                }
                break;
            case "284":
                // 284 and 259 show a localized message window and change no state.
                Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText("Unit_Hire_Limit"));
                break;
            case "259":
                Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText("Clan_War_Permissions_Error"));
                break;
        }
    }

    /// <summary>
    /// Restarts the game.
    /// </summary>
    public void RestartGame()
    {
        // Clears the local profile and runs the login route again without repeating the hi
        // handshake.
        Player.Instance.CleanProfile();
        BeginLogin();
    }
    public void ReconnectToGame()
    {
        // Shows the loading panel, clears the profile and restarts from the hi handshake, so
        // static and language checks run again.
        Interface.Instance.LoadingPanelState(true);
        Player.Instance.CleanProfile();
        Connect();
    }

    /// <summary>
    /// Queue of tutorial step ids waiting to be sent one at a time. AddTurorialChainStep ignores
    /// duplicates, so a step appears in it at most once.
    /// </summary>
    List<int> TutorialChain = new List<int>();

    public void AddTurorialChainStep(int step)
    {
        if (!TutorialChain.Contains(step))
            TutorialChain.Add(step);
    }

    public void StartTutorialChain()
    {
        // Removes the front step and sends it. SetTutorialStep or its reply handler call this
        // again, so the queue drains one step per reply. Example: with 10 then 20 queued, 10 is
        // sent and 20 follows after 10's reply.
        if (TutorialChain.Count > 0)
        {
           int step =  TutorialChain[0];
            TutorialChain.RemoveAt(0);
            SetTutorialStep(step);
        }
    }

    /// <summary>
    /// Maps a cmd_id to true while its request is in flight. A missing key counts as idle; see
    /// IsCommandReady.
    /// </summary>
    Dictionary<string, bool> CommandFlags = new Dictionary<string, bool>();

    /// <summary>
    /// Sets the command flag.
    /// </summary>
    /// <param name="s">S.</param>
    /// <param name="value">If set to <c>true</c> value.</param>
    public void SetCommandFlag(string s, bool value)
    {
        var time =  Time.realtimeSinceStartup;
        // The key is added on first use and overwritten afterwards, so any command name can be
        // flagged without being registered first.
        if (CommandFlags.ContainsKey(s))
        {
            CommandFlags[s] = value;
        }
        else
        {

            CommandFlags.Add(s, value);
        }
    }

    public void ClearMessages()
    {
        // Drops every flag, so all commands count as ready again, including ones whose replies are
        // still pending.
        CommandFlags.Clear();
    }

    public bool IsCommandReady(string cmd_id)
    {
        // Returns false only while the command is flagged true. Commands not yet flagged, or
        // cleared by their handler or by a failed Request, are ready.
        if (CommandFlags.ContainsKey(cmd_id))
        {
            if (CommandFlags[cmd_id])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Defines the system language.
    /// </summary>
    /// <returns>The system language.</returns>
    public int DefineSystemLanguage()
    {
        // Russian, Belarusian and Ukrainian map to code 1. Every other system language maps to
        // code 2, including the explicit English, French, Italian and Spanish cases.
        int result = 2;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:      // CHANGE TO ENGLISH
                result = 2;
                break;

            case SystemLanguage.French:       // CHANGE TO FRANCE
                result = 2;
                break;

            case SystemLanguage.Italian:      // CHANGE TO ITALY
                result = 2;
                break;

            case SystemLanguage.Spanish:      // CHANGE TO SPAIN
                result = 2;
                break;

            case SystemLanguage.Russian:
                	result = 1;
                break;

            case SystemLanguage.Belarusian:
                result = 1;
                break;

            case SystemLanguage.Ukrainian:
                result = 1;
                break;

            default:                          // DISPLAY ENGLISH
                result = 2;
            break;
        }

        return result;
    }
    public bool InternetAccesible()
    {
        // Uses only Application.internetReachability, so it tells whether some network is
        // available, not whether the server answers.
        return Application.internetReachability == NetworkReachability.NotReachable ? false : true;
    }
    /// <summary>
    /// Request the specified url and m.
    /// </summary>
    /// <param name="m">M.</param>
    /// <param name="callback">Callback.</param>
    public IEnumerator Request(Message m, Action<string> callback)
    {
        // Posts the message form to ServerURL up to five times, each attempt straight after the
        // last one fails. On success the loading indicator is hidden and the callback gets the
        // reply text. After five failures the indicator is hidden, the callback is not called, and
        // the command's busy flag is cleared so the action can be tried again.
        bool success = false;
        int counter = 0;
        WWW request = null;

        Interface.Instance.ServerLoading(true);
		while (!success && counter < 5) {
			counter++;
            // A new WWW is created for each attempt, and yielding it suspends the coroutine until
            // that transfer ends.
            request = new WWW(ServerURL, m.Form);
            yield return request;

            // Only transport errors cause a retry. An error status inside a good HTTP reply
            // reaches the callback and is handled by CheckError there.
            if (!string.IsNullOrEmpty(request.error))
            {
                LogController.Log("Responce Not Acceptable", LogController.LogType.Info);
            }
            else
            {
                Interface.Instance.ServerLoading(false);
                success = true;
                break;
			}
        }
        if (success)
        {
            callback.InvokeSafe(request.text);
        }
        else
        {
            Interface.Instance.ServerLoading(false);
            // The command name is recovered by cutting the length of "cmd_id:" off the first
            // DataForm entry. cmd_id therefore has to be the first field added to any Message sent
            // through here.
            SetCommandFlag(m.DataForm[0].Substring("cmd_id:".Length), false);
        }
    }
    /// <summary>
    /// Parses the answer.
    /// </summary>
    /// <returns>The answer.</returns>
    /// <param name="text">Text.</param>
    public ConnectAnswer ParseAnswer(string text)
    {
        // Reads only timestamp and status from a reply; ConnectOk uses it for the server time.
        ConnectAnswer a = new ConnectAnswer();
        var sn = JSONNode.Parse(text);
        a.timestamp = sn["timestamp"].AsInt;
        a.status = (string)sn["status"];
        return a;
    }
    /// <summary>
    /// Parses the register.
    /// </summary>
    /// <returns>The register.</returns>
    /// <param name="text">Text.</param>
    public RegisterAnswer ParseRegister(string text)
    {
        // Reads timestamp and user_id as integers from a registration reply.
        RegisterAnswer ra = new RegisterAnswer();
        var sn = JSONNode.Parse(text);
        ra.timestamp = sn["timestamp"].AsInt;
        ra.user_id = sn["user_id"].AsInt;
        return ra;
    }

    #region CITY_ACTIONS
    public void StartCityCapture(int city_id)
    {
        string cmd = "city_capture_start";
        // Skips the request while a capture start is already in flight.
        if (!IsCommandReady(cmd)) return;
        var m = new Message();
        m.Add("cmd_id", "city_capture_start");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("city_id", city_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => StartCityCaptureOk(res);
        StartCoroutine(Request(m, callback));
        // The city id is kept in MainController.LastCityID for the reply handler's analytics and
        // achievement check.
        MainController.LastCityID = city_id;
        // StartCoroutine runs Request up to its first yield before returning, and the reply
        // arrives on a later frame. Setting the flag after the call therefore still happens before
        // the handler clears it.
        SetCommandFlag("city_capture_start", true);
    }
    /// <summary>
    /// Start the city capture Ok.
    /// </summary>
    /// <param name="m">The message.</param>
    public void StartCityCaptureOk(string m)
    {
        SetCommandFlag("city_capture_start", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            // The user model is parsed first. The city model then becomes AttackCity and the
            // current city before the scene switches to battle.
            OnlineBuffer.Instance.ParseUserModel(um);
            // Parse user_city_model
            var ucm = sn["user_city_model"];

            GameAnalityc.SendEvent("City_Battle_Start", new Dictionary<string, object> { { "city_id", MainController.LastCityID } });
            GameAnalityc.ChangeUserProps("city_battles", 1); 

            // The achievement condition uses LastCityID and the result stored by the previous
            // battle.
            GameServiceController._instance.CheckAchievment(Achievements.AchieventsType.CONQUEROR, MainController.LastCityID == 20 && MainController.LastBattleResult == 1);


            var city = OnlineBuffer.Instance.ParseCityModel(ucm);
            AttackCity = city;
            OnlineBuffer.Instance.InvokeUpdate();
            MainController.Instance.SetCurrentCity(city);
            MainController.CurrentBattleType = BattleType.CityCapture;
            MainController.Instance.ToBattle();
        }
    }
    /// <summary>
    /// When set, FinishCityCaptureOk skips the result window and the tutor check. It is reset to
    /// false after every reply that handler processes successfully.
    /// </summary>
    public static bool BattleSilentMode = false;
    /// <summary>
    /// Finishs the city capture.
    /// </summary>
    public void FinishCityCapture(int user_city_id, int is_win, bool Silent)
    {
        string ccf = "city_capture_finish";
        // A non-silent call is dropped while a finish is in flight. A silent call is sent anyway
        // and handled by FinishCityCaptureSilentOk.
        if (!IsCommandReady(ccf))
        {
            if (!Silent) return;
        }
        var m = new Message();
        m.Add("cmd_id", ccf);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_city_id", user_city_id);
        m.Add("is_win", is_win);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = null;
        if (Silent)
        {
            callback = (res) => FinishCityCaptureSilentOk(res);
        }
        else
        {
            callback = (res) => FinishCityCaptureOk(res);
        }
        StartCoroutine(Request(m, callback));
        SetCommandFlag("city_capture_finish", true);
    }
    /// <summary>
    /// Finishs the city capture ok.
    /// </summary>
    /// <param name="m">The Message.</param>
    private void FinishCityCaptureOk(string m)
    {
        SetCommandFlag("city_capture_finish", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            int tax = 0;
            // Parse user_model
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // Parse user_city_model
            if (sn["user_city_model"] != null)
            {
                var ucm = sn["user_city_model"];
                // The parsed city is marked captured, stored as AttackCity, and the map is
                // refreshed.
                CityBalance city = OnlineBuffer.Instance.ParseCityModel(ucm);
                city.Captured = 1;
                AttackCity = city;
                OnlineBuffer.Instance.InvokeMapUpdate();

            }

            GameServiceController._instance.CheckAchievment(Achievements.AchieventsType.CONQUEROR, MainController.LastCityID == 20 && MainController.LastBattleResult == 1);


            GameAnalityc.SendEvent("City_Battle_Complete", new Dictionary<string, object> { {"city_id", MainController.LastCityID }, { "result" , MainController.LastBattleResult == 1 ? "win" : "loose"} });

            OnlineBuffer.Instance.InvokeUpdate();
            if (!BattleSilentMode)
            {
                MainController.Instance.ShowBattleResult();
                AdditionalTutor.Instance.Get.CheckCityActions(tax);
            }

            BattleSilentMode = false;

            // The storyline is set to wait only while story steps remain, the current city id is
            // above 1 and the attacked city's Type is not 6.
            if (Player.Instance.currentStorylineStepID <= staticParser.StoryCount()  && MainController.Instance.CurrentCity.ID > 1 && AttackCity.Type != 6)
            {
                Player.isStorylineWait = true;
            }

            // Hospital contents are refreshed from units_hospital in the same reply.
            OnlineBuffer.Instance.hospitalController.Parse(sn["units_hospital"]);//units_hospital
        }
    }

    /// <summary>
    /// Finishs the city capture silent ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void FinishCityCaptureSilentOk(string m)
    {
        // Parses the same user and city models as FinishCityCaptureOk, without analytics,
        // achievements, the result window, storyline or hospital updates.
        SetCommandFlag("city_capture_finish", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            int tax = 0;
            // Parse user_model
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // Parse user_city_model
            if (sn["user_city_model"] != null)
            {
                var ucm = sn["user_city_model"];
                CityBalance city = OnlineBuffer.Instance.ParseCityModel(ucm);
                city.Captured = 1;
                AttackCity = city;
                OnlineBuffer.Instance.InvokeMapUpdate();

            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Ping the Server.
    /// </summary>
    public void Ping(Action<string> pingCB = null)
    {
        // With no callback given, PingOk is used, which only updates server time.
        if (pingCB == null)
        {
            pingCB = PingOk;
        }
        var m = new Message();
        m.Add("cmd_id", "ping");
        m.Add("security_key", SecurityKey);
        StartCoroutine(Request(m, pingCB));
    }

    public void PingOk(string s)
    {
        // Reads only the timestamp and stores it as server time.
        var sn = JSONNode.Parse(s);
        TimeController.ServerTime = sn["timestamp"].AsInt;
    }
    #endregion

    #region Building
    /// <summary>
    /// Build In City.
    /// </summary>
    /// <param name="city_id">City;</param>
    /// <param name="building_id">Building.</param>
    public void StartBuildInCity(int city_id, int building_id)
    {
        string bic = "city_building_create";
        // Skips the request while a building create is in flight; the build window stays blocked
        // until BuildInCityOK runs.
        if (!IsCommandReady(bic)) return;
        BuildWindow.Instance.isBlockBuild = true;
        var m = new Message();
        m.Add("cmd_id", "city_building_create");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        // The request names the current city's DynamicID.
        m.Add("user_city_id", MainController.Instance.CurrentCity.DynamicID);
        m.Add("building_id", building_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => BuildInCityOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("city_building_create", true);
    }
    private void BuildInCityOK(string m)
    {
        SetCommandFlag("city_building_create", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);

            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                // Create user
                OnlineBuffer.Instance.ParseUserModel(um);
                // Parse Buildings in City
                var ubm = sn["user_building_model"];
                // The new building list replaces the current city's buildings before analytics
                // counts them.
                OnlineBuffer.Instance.ParseBuildingsInCity(MainController.Instance.CurrentCity, ubm, true);
                GameAnalityc.SendEvent("City_Building", new Dictionary<string, object> { { "city_id", MainController.Instance.CurrentCity.ID }, { "amount", MainController.Instance.CurrentCity.buildingsInCity.Count } });
                GameAnalityc.ChangeUserProps("num_buildings_city_captured", 1);
                BuildWindow.Instance.cityInfoUpdate();
                // Generate Buildings
                OnlineBuffer.Instance.InvokeUpdate();
            }

        }
        // A pending WaitForLevel opens the level window once here and then clears itself. This
        // runs whether or not the reply was an error.
        if(OnlineBuffer.Instance.WaitForLevel)
        {
            Interface.Instance.OpenLevelWindow();
            OnlineBuffer.Instance.WaitForLevel = false;
        }
        // The build window is unblocked even after an error reply, so a failed build does not lock
        // the UI.
        BuildWindow.Instance.isBlockBuild = false;

    }
    #endregion

    #region HIRE_UNIT
    /// <summary>
    /// Unit id of the hire in flight. startHireOK reads it for the tutorial check and resets it to
    /// 0 once the reply has been handled.
    /// </summary>
    int tmpUnitID = 0;

    /// <summary>
    /// Starts the hire.
    /// </summary>
    /// <param name="unitID">Unit ID.</param>
    /// <param name="buildID">Build ID.</param>
    public void startHire(int unitID, int buildID)
    {
        string uch = "unit_create_start";
        // Skips the request while a hire start is pending.
        if (!IsCommandReady(uch)) return;
        var m = new Message();
        m.Add("cmd_id", uch);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("unit_id", unitID);
        m.Add("user_building_id", buildID);
        tmpUnitID = unitID;
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => startHireOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(uch, true);
    }
    /// <summary>
    /// Starts the hire ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void startHireOK(string m)
    {
        SetCommandFlag("unit_create_start", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
                OnlineBuffer.Instance.ParseUserUnits(sn["units"]);

                // The hire tutorial step ends only when the hired unit matches the tutor's current
                // unit.
                if (AdditionalTutor.Instance.Get.CheckCurUnitID(tmpUnitID))
                    AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 0, AdditionalTutor.CHECK_TYPE.END);
            }
            TimeController.ServerTime = sn["timestamp"].AsInt;
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnUnitHireStart != null)
            {
                // Subscribers receive the id of the last entry in the units array. With an empty
                // array, Count-1 is -1.
                int unitscount =   sn["units"].Count;
                OnUnitHireStart(sn["units"][unitscount-1]["id"].AsInt);
            }

            if (TutorialEngine.InProgress)
            {
                // Counts barrack hires while the tutorial engine is running.
                TutorialEngine.BarrackHireCounter++;
            }
        }
        // Reset even after an error reply.
        tmpUnitID = 0;
    }
    /// <summary>
    /// Ends the hire.
    /// </summary>
    /// <param name="unitID">Unit ID.</param>
    public void endHire(int unitID)
    {
        // Not gated by IsCommandReady, so it is sent even while an earlier finish is pending. The
        // flag is still set for endHireOK to clear.
        string uch = "unit_create_finish";
        var m = new Message();
        m.Add("cmd_id", uch);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_unit_id", unitID);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => endHireOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(uch, true);
    }

    /// <summary>
    /// Ends the hire ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void endHireOK(string m)
    {
        // endHireOK also handles DonateFastHire replies, so it clears both flags.
        SetCommandFlag("unit_create_finish", false);
        SetCommandFlag("unit_create_instant", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            LogController.Log(m, LogController.LogType.Info);
            if (sn["user_model"] != null)
            {
                OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
                OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnUnitHireEnd != null)
                OnUnitHireEnd();
        }

        // The tutorial advances even after an error reply, since this check is outside the error
        // branch.
        if (TutorialEngine.InProgress)
        {
            TutorialEngine.Instance.TryNextStep();
        }
    }
    #endregion

    #region REMOVE_UNIT
    /// <summary>
    /// Removes the unit.
    /// </summary>
    /// <param name="unitID">Unit ID.</param>
    public void removeUnit(int unitID)
    {
        // Not gated by IsCommandReady. The reply goes to removeUnitOK.
        string unr = "unit_remove";
        var m = new Message();
        m.Add("cmd_id", unr);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_unit_id", unitID);
        m.Add("is_possible_hospital", 1);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => removeUnitOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(unr, true);
    }
    /// <summary>
    /// Removes the unit ok.
    /// </summary>
    /// <param name="m">The message.</param>
    public void removeUnitOK(string m)
    {
        SetCommandFlag("unit_remove", false);
        if (!CheckError(m))
        {
            JSONNode sn = JSONNode.Parse(m);
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
                OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }

        // OnUnitRemove fires whether or not the reply was an error.
        if (OnUnitRemove != null)
            OnUnitRemove();          
    }

    public void removeUnitMass()
    {
        string urm = "unit_removemass";
        // Sends every unit queued in UnitsPendingRemoval as one comma-separated list,
        // Base64-encoded by EasyCrypt. Example: keys 12 and 40 give "12,40," and then "12,40"
        // before encoding.
        if (!IsCommandReady(urm)) return;
        var m = new Message();
        m.Add("cmd_id", urm);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
      
        string unitStr = string.Empty;
        foreach (var un in Player.Instance.UnitsPendingRemoval)
        {
            unitStr += un.Key+",";
           
        }
        // Drops the trailing comma. With no pending units the string is empty and Remove(-1)
        // throws, so the queue must hold at least one unit.
        unitStr = unitStr.Remove(unitStr.Length - 1);
        unitStr = EasyCrypt(unitStr);
        m.Add("units", unitStr);
        m.Add("is_possible_hospital", 1);

        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => removeUnitMassOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(urm, true);
    }

    public void removeUnitMassOK(string m)
    {
        SetCommandFlag("unit_removemass", false);
        if (!CheckError(m))
        {
            JSONNode sn = JSONNode.Parse(m);
            // The pending queue is cleared only after a successful reply, so a failed request
            // keeps it for another attempt.
            Player.Instance.UnitsPendingRemoval.Clear();
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
                OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
       

        if (OnUnitRemove != null)
            OnUnitRemove();
    }
    #endregion

    #region CRYPT
    public string EasyCrypt(string s)
    {
       // Base64 of the UTF-8 bytes, which EasyDecrypt reverses exactly. Example: "1,2" becomes
       // "MSwy".
       byte[] bytes = Encoding.UTF8.GetBytes(s);
        return Convert.ToBase64String(bytes);
    }

    public string EasyDecrypt(string s)
    {
       // Convert.FromBase64String throws FormatException for input that is not valid Base64.
       byte[] bytes = Convert.FromBase64String(s);
       return Encoding.UTF8.GetString(bytes);
    }
    #endregion

    #region STOP_HIRE
    /// <summary>
    /// Stops the hire.
    /// </summary>
    /// <param name="unitID">Unit ID.</param>
    public void stopHire(int unitID)
    {
        // Not gated by IsCommandReady. stopHireOK clears the flag and raises OnUnitHireStop on
        // success.
        string uch = "unit_create_cancel";
        var m = new Message();
        m.Add("cmd_id", uch);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_unit_id", unitID);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => stopHireOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(uch, true);
    }
    /// <summary>
    /// Stops the hire ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void stopHireOK(string m)
    {
        SetCommandFlag("unit_create_cancel", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
                OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
            }
            OnlineBuffer.Instance.InvokeUpdate();

            if (OnUnitHireStop != null)
                OnUnitHireStop();
        }
    }
    #endregion

    #region UPGRADE_UNIT
    /// <summary>
    /// Levels up unit.
    /// </summary>
    /// <param name="unitID">Unit ID.</param>
    public void LevelUpUnit(int unitID)
    {
        // Not gated by IsCommandReady. The reply updates the unit upgrades and raises
        // OnUnitUpgrade.
        string uch = "unit_upgrade";
        var m = new Message();
        m.Add("cmd_id", uch);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("unit_id", unitID);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => LevelUpUnitOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(uch, true);
    }

    public void LevelUpUnitOk(string m)
    {
        SetCommandFlag("unit_upgrade", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
                var unitUps = sn["unit_upgrades"];
                OnlineBuffer.Instance.ParseMyUnitUpgrades(unitUps);

                // The upgrade tutorial step is checked only when the reply carries a user model.
                AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 0, AdditionalTutor.CHECK_TYPE.CHECK_END);
            }
            OnlineBuffer.Instance.InvokeUpdate();

            if (OnUnitUpgrade != null)
                OnUnitUpgrade();
        }
    }
    #endregion

    #region PREMIUM_HIRE
    /// <summary>
    /// Starts the premium hire.
    /// </summary>
    /// <param name="donate_unit_id">Donate unit ID.</param>
    public void startPremiumHire(int donate_unit_id)
    {
        string uch = "unit_donate_create";
        // Skips the request while a premium hire is pending; the reply goes to the shared premium
        // handler.
        if (!IsCommandReady(uch)) return;
        var m = new Message();
        m.Add("cmd_id", uch);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("donate_unit_id", donate_unit_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => UpdatePremiumHireOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(uch, true);
    }
    public void UpdatePremiumHireOK(string m)
    {
        // Shared by startPremiumHire and RemoveDonateUnit, so it clears both flags and raises both
        // the premium and unit-removal events.
        SetCommandFlag("unit_donate_create", false);
        SetCommandFlag("unit_donate_remove", false);
        if (!CheckError(m))
        {
            JSONNode sn = JSONNode.Parse(m);
            TimeController.ServerTime = sn["timestamp"].AsInt;
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
                var us = sn["units_donate"];
                OnlineBuffer.Instance.ParsePremiumUnits(us);
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnPremiumUpdate != null)
                OnPremiumUpdate();
            if (OnUnitRemove != null)
                OnUnitRemove();
        }
    }
    /// <summary>
    /// Removes donate unit.
    /// </summary>
    /// <param name="dynamic_donate_unit_id">Dynamic donate unit ID.</param>
    public void RemoveDonateUnit(int dynamic_donate_unit_id)
    {
        string cmd = "unit_donate_remove";
        // Skips the request while a donate-unit removal is pending; the reply uses
        // UpdatePremiumHireOK.
        if (!IsCommandReady(cmd)) return;
        var m = new Message();
        m.Add("cmd_id", cmd);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("donate_user_unit_id", dynamic_donate_unit_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => UpdatePremiumHireOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cmd, true);
    }

    /// <summary>
    /// Donate fast hire.
    /// </summary>
    /// <param name="buildingID">Building ID.</param>
    public void DonateFastHire(int buildingID)
    {
        string cmd = "unit_create_instant";
        // Finishes hiring instantly. The reply goes through endHireOK, just like a normal finish.
        if (!IsCommandReady(cmd)) return;
        var m = new Message();
        m.Add("cmd_id", cmd);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_building_id", buildingID);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => endHireOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cmd, true);
    }
    #endregion

    #region TAX
    /// <summary>
    /// Calculates the server tax.
    /// </summary>
    public void CalculateServerTax()
    {
        // Not gated by IsCommandReady. It starts LogController's timer so GetServerTaxOk can log
        // how long the calculation took.
        string ctc = "city_tax_calculate";
        var m = new Message();
        m.Add("cmd_id", ctc);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        StartCoroutine(Request(m, (res) => GetServerTaxOk(res)));
        SetCommandFlag(ctc, true);
        LogController.StartTimer();
    }

    /// <summary>
    /// Gets the server tax ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void GetServerTaxOk(string m)
    {
        LogController.Log("Tax Calc Time " + LogController.EndTimer(), LogController.LogType.Info);
        string ctc = "city_tax_calculate";
        SetCommandFlag(ctc, false);
        int gold = 0;
        int provision = 0;
        JSONNode sn = JSONNode.Parse(m);
        // tax_gold goes to goldTax and tax_gems to prodTax, then OnPingTime is raised for
        // listeners.
        gold = sn["tax_gold"].AsInt;
        provision = sn["tax_gems"].AsInt;

		TimeController.ServerTime = sn["timestamp"].AsInt;
		MainController.prodTax = provision;
		MainController.goldTax = gold;
		if(OnPingTime != null)
			OnPingTime();
    }
		
	/// <summary>
	/// Raised after a tax calculation or a tax collection has updated server time and resources.
	/// </summary>
	public static System.Action OnPingTime;
    /// <summary>
    /// Collects the taxes.
    /// </summary>
    public void CollectTaxes()
    {
        string ctc = "city_tax_collect";
        // Skips the request while a collection is pending.
        if (!IsCommandReady(ctc)) return;
        var m = new Message();
        m.Add("cmd_id", ctc);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => CollectTaxesOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(ctc, true);
    }
    /// <summary>
    /// Collects the taxes ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void CollectTaxesOk(string m)
    {
        SetCommandFlag("city_tax_collect", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            JSONNode sn = JSONNode.Parse(m);
            var um = sn["user_model"];
			TimeController.ServerTime = sn["timestamp"].AsInt;
            OnlineBuffer.Instance.ParseUserModel(um);
			if(OnPingTime != null)
				OnPingTime();
            // Requests a fresh tax calculation after collecting, so the tax shown is recomputed
            // from the new state.
            CalculateServerTax();
            // Generate Buildings
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion

    #region CAPITAL
    /// <summary>
    /// Starts the capital building.
    /// </summary>
    /// <param name="building_id">Building id.</param>
    /// <param name="place_id">Place id.</param>
    public void StartCapitalBuilding(int building_id, int place_id)
    {
        string cbcs = "capital_building_create_start";
        // Skips the request while a capital build start is pending. place_id is sent as
        // position_x, with position_y fixed at 0.
        if (!IsCommandReady(cbcs)) return;
        var m = new Message();
        m.Add("cmd_id", cbcs);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("capital_building_id", building_id);
        m.Add("position_x", place_id);
        m.Add("position_y", 0);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => StartCapitalBuildingOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cbcs, true);
    }
    /// <summary>
    /// Changes the capital building ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ChangeCapitalBuildingOK(string m)
    {
        // Shared by the create, finish, upgrade and remove replies, so it clears all five capital
        // flags at once.
        SetCommandFlag("capital_building_create_start", false);
        SetCommandFlag("capital_building_create_finish", false);
        SetCommandFlag("capital_building_upgrade_start", false);
        SetCommandFlag("capital_building_upgrade_finish", false);
        SetCommandFlag("capital_building_remove", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);

            JSONNode user_buildings = sn["user_capital_buildings"];
            OnlineBuffer.Instance.ParseCapitalCities(user_buildings);
            AdditionalTutor.Instance.Get.CheckCapitalBuild();
            LogController.Log("Upgrade Finished: " + TutorialEngine.Instance.CurrentStepID, LogController.LogType.Info);

            // Parse user_model

            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);

            OnlineBuffer.Instance.InvokeUpdate();
            CapitalController.Instance.FinilazeBuildOrUpgrade();
            // The builder achievement looks at capital building (1, 0). It counts at level 10 or
            // more, or at level 9 or more with an upgrade running.
            GameServiceController._instance.CheckAchievment(Achievements.AchieventsType.BUILDER, (CapitalController.Instance.GetBuilding(1, 0).Level >= 10 || (CapitalController.Instance.GetBuilding(1, 0).UpgradeTime > 0 && CapitalController.Instance.GetBuilding(1, 0).Level >= 9)));
            if (OnCapitalUpdate != null)
                OnCapitalUpdate();
        }
    }
    /// <summary>
    /// Finishs the capital building.
    /// </summary>
    /// <param name="building_id">Building id.</param>
    public void FinishCapitalBuilding(int building_id)
    {
        // Not gated by IsCommandReady. The reply goes to FinishCapitalBuildingOK.
        string cbcf = "capital_building_create_finish";
        var m = new Message();
        m.Add("cmd_id", cbcf);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_building_id", building_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => FinishCapitalBuildingOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cbcf, true);
    }
    private void StartCapitalBuildingOK(string m)
    {
        // Build analytics are sent before the shared reply handling.
        CapitalController.BuildAnalitic();
        ChangeCapitalBuildingOK(m);
    }
    public void FinishCapitalBuildingOK(string m)
    {
        ChangeCapitalBuildingOK(m);
        // FinilazeBuildOrUpgrade runs again after the shared handler, including when the reply was
        // an error.
        CapitalController.Instance.FinilazeBuildOrUpgrade();
    }
    public void UpgradeCapitalBuildingOK(string m)
    {
        // Same as the start handler: analytics, shared parsing, then FinilazeBuildOrUpgrade once
        // more.
        CapitalController.BuildAnalitic();
        ChangeCapitalBuildingOK(m);
        CapitalController.Instance.FinilazeBuildOrUpgrade();
    }
    /// <summary>
    /// Upgrades the capital building.
    /// </summary>
    /// <param name="building_id">Building id.</param>
    public void UpgradeCapitalBuilding(int building_id)
    {
        string cbus = "capital_building_upgrade_start";
        // Skips the request while an upgrade start is pending.
        if (!IsCommandReady(cbus)) return;
        var m = new Message();
        m.Add("cmd_id", cbus);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_building_id", building_id);
         LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => UpgradeCapitalBuildingOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cbus, true);
    }
    /// <summary>
    /// Upgrades the capital building.
    /// </summary>
    /// <param name="building_id">Building id.</param>
    public void UpgradeCapitalBuildingFinish(int building_id)
    {
        // Not gated by IsCommandReady. The reply goes straight to the shared handler.
        string cbcf = "capital_building_upgrade_finish";
        var m = new Message();
        m.Add("cmd_id", cbcf);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_building_id", building_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => ChangeCapitalBuildingOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cbcf, true);
    }
    /// <summary>
    /// Removes the capital building.
    /// </summary>
    /// <param name="building_id">Building id.</param>
    public void RemoveCapitalBuilding(int building_id)
    {
        string cbr = "capital_building_remove";
        // Skips the request while a removal is pending. The reply goes to the shared handler.
        if (!IsCommandReady(cbr)) return;
        var m = new Message();
        m.Add("cmd_id", cbr);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_building_id", building_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => ChangeCapitalBuildingOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cbr, true);
    }


    /// <summary>
    /// Will Finish the building by Crystals or AD.
    /// </summary>
    /// <param name="user_building_id"> </param>
    /// <param name="byAD"></param>
    public void FastFinishCapitalBuilding(int user_building_id,bool byAD)
    {
        // Not gated by IsCommandReady. byAD picks the payment kind, as noted on is_promo.
        string cmd = "capital_building_create_instant";
        var m = new Message();
        m.Add("cmd_id", cmd);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_building_id", user_building_id);
        m.Add("is_promo",byAD ? 1 : 0); // 1 - AD 0 - Crystals 
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => FastFinishCapitalBuildingOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cmd, true);
    }

    public void FastFinishCapitalBuildingOk(string m)
    {
        string cmd = "capital_building_create_instant";
        SetCommandFlag(cmd, false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);

            var m_key = sn["user_building_model"];
            // This reply carries a single building model, parsed before the user model.
            OnlineBuffer.Instance.ParseCapitalBuilding(m_key);

            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);

            OnlineBuffer.Instance.InvokeUpdate();
            if (OnCapitalUpdate != null)
                OnCapitalUpdate();
            CapitalController.Instance.FinilazeBuildOrUpgrade();

            if (TutorialEngine.InProgress)
            {
                // During the tutorial, a fast finish advances the engine only at steps 40 and 220.
                if (TutorialEngine.Instance.CurrentStepID == 40 || TutorialEngine.Instance.CurrentStepID == 220)
                {
                    LogController.Log("Fast Upgrade Finished: " + TutorialEngine.Instance.CurrentStepID, LogController.LogType.Info);
                    TutorialEngine.Instance.TryNextStep();
                }
            }
        }
    }
    #endregion

    #region QUEST
    /// <summary>
    /// Starts the quest.
    /// </summary>
    /// <param name="quest_id">Quest id.</param>
    public void StartQuest(int quest_id)
    {
        string qs = "quest_start";
        // Skips the request while a quest start is pending. quest_id is sent as user_quest_id.
        if (!IsCommandReady(qs)) return;
        var m = new Message();
        m.Add("cmd_id", "quest_start");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_quest_id", quest_id);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => StartQuestOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("quest_start", true);
    }
    public void StartQuestOk(string m)
    {
        SetCommandFlag("quest_start", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);

            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            if (sn["user_quest_model"] != null)
            {
                var ucm = sn["user_quest_model"];
                Quest quest = OnlineBuffer.Instance.ParseQuestInfo(ucm);
                // A quest that parses to null leaves the player out of battle, but the update
                // below still runs.
                if (quest != null)
                {
                    MainController.Instance.CurrentQuest = quest;
                    GameAnalityc.SendEvent("Quest_Started", new Dictionary<string, object> { { "quest_id", quest.ID } });
                    MainController.CurrentBattleType = BattleType.Quest;
                    MainController.Instance.ToBattle();
                }
                OnlineBuffer.Instance.InvokeUpdate();
            }
        }
    }
    /// <summary>
    /// Updates the quest.
    /// </summary>

    public void UpdateQuests()
    {
        string qu = "quest_update";
        // Skips the request while a quest update is pending.
        if (!IsCommandReady(qu)) return;
        var m = new Message();
        m.Add("cmd_id", qu);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        LogController.Log(m, LogController.LogType.Info);
        Action<string> callback = (res) => UpdateQuestsOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(qu, true);
    }

    public void QuestFinishOk(string message)
    {
        // Counts quest groups before and after parsing the finish reply. Example: 3 before and 4
        // after preloads quest group 4. If the count rises by more than one, only the
        // highest-numbered group is preloaded here.
        var currentNumOfQuestGroups = BalanceController.Instance.GetAvaliableQuestGroupCount();
        LogController.Log("before:" + currentNumOfQuestGroups, LogController.LogType.Warning);

        UpdateQuestsOk(message);

        var newNumOfQuestGroups =BalanceController.Instance.GetAvaliableQuestGroupCount();
        LogController.Log("after:" + newNumOfQuestGroups, LogController.LogType.Warning);

        if (newNumOfQuestGroups>currentNumOfQuestGroups)
        {
            var newId = newNumOfQuestGroups;
            PreloadQuestGroup(newId);
        }
        else
        {
            LogController.Log("no new quest groups", LogController.LogType.Info);
        }

        // Uses the quest that StartQuestOk stored when the battle began.
        GameAnalityc.SendEvent("Quest_Completed", new Dictionary<string, object> { { "quest_id", MainController.Instance.CurrentQuest.ID } });
    }

    /// <summary>
    /// Updates the quest ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void UpdateQuestsOk(string m)
    {
        // Also handles quest_finish replies through QuestFinishOk, so it clears both flags.
        SetCommandFlag("quest_update", false);
        SetCommandFlag("quest_finish", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);

            // Parse user_model
            if (sn["user_model"] != null && sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            if (sn["quest_groups"] != null && sn["quest_groups"] != "null")
            {
                JSONNode qg = sn["quest_groups"];
                OnlineBuffer.Instance.ParseGroupList(qg);
            }
            if (sn["quests"] != null && sn["quests"] != "null")
            {
                JSONNode ql = sn["quests"];
                OnlineBuffer.Instance.ParseQuestList(ql);
            }

            OnlineBuffer.Instance.InvokeUpdate();
            if (OnQuestUpdate != null)
                OnQuestUpdate();
        }
    }
    /// <summary>
    /// Finishs the quest.
    /// </summary>
    /// <param name="DynamicQuestID">Quest id.</param>
    /// <param name="is_win">Is win.</param>
    public void FinishQuest(int DynamicQuestID, int is_win, bool isSilent = false)
    {
        string qf = "quest_finish";
        // While a finish is pending, a silent call still proceeds.
        if (!IsCommandReady(qf))
        {
            if (!isSilent) return;
        }
        var m = new Message();
        m.Add("cmd_id", qf);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_quest_id", DynamicQuestID);
        m.Add("is_win", is_win);
        LogController.Log(m, LogController.LogType.Info);

        Action<string> callback = null;
        // Silent calls send with no callback and leave the flag untouched. Non-silent calls flag
        // the command and show the result window right away, before the reply.
        if (!isSilent)
        {
            callback = (res) => QuestFinishOk(res);
            SetCommandFlag(qf, true);
            MainController.Instance.ShowBattleResult();
        }


        StartCoroutine(Request(m, callback));
    }


    #endregion
    #region LEGUE
    /// <summary>
    /// Joins the tournament.
    /// </summary>
    public void JoinTournament()
    {
        string tj = "tournament_join";
        // Skips the request while a join is pending.
        if (!IsCommandReady(tj)) return;
        var m = new Message();
        m.Add("cmd_id", "tournament_join");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => JoinTournamentOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("tournament_join", true);
    }
    /// <summary>
    /// Joins the tournament ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void JoinTournamentOk(string m)
    {
        SetCommandFlag("tournament_join", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            // Reuses the tournament parsing. A positive LeagueID afterwards means the player is in
            // a league, so the league window opens.
            UpdateTournamentOk(m);
            if (Player.LeagueID > 0)
            {
                LeagueController.Instance.JoinOk();
                Interface.Instance.OpenLeagueWindow();
            }
        }
    }
    /// <summary>
    /// Updates the tournament.
    /// </summary>
    public void UpdateTournament()
    {
        string tu = "tournament_update";
        if (!IsCommandReady(tu)) return;
        var m = new Message();
        m.Add("cmd_id", "tournament_update");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => UpdateTournamentOk(res);
        StartCoroutine(Request(m, callback));
         LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("tournament_update", true);
    }
    /// <summary>
    /// Updates the tournament ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void UpdateTournamentOk(string m)
    {
        // Also handles FinishLeagueFight replies, so it clears both flags.
        SetCommandFlag("tournament_update", false);
        SetCommandFlag("tournament_fight_finish", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            if (sn["tournament"] != null)
            {
                var ts = sn["tournament"];
                if (ts != null)
                {
                    OnlineBuffer.Instance.ParseTournament(ts);
                    // Each parsed tournament adds one to the PvP win or loss counter based on
                    // LastBattleResult, including plain updates.
                    GameAnalityc.ChangeUserProps(MainController.LastBattleResult == 1 ? "pvp_battles_win" : "pvp_battles_lost", 1);
                }
            }
            if (OnLeagueUpdate != null)
                OnLeagueUpdate();
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Searchs the league fight.
    /// </summary>
    public void SearchLeagueFight()
    {
        string tfs = "tournament_fight_search";
        // Skips the request while a search is pending.
        if (!IsCommandReady(tfs)) return;
        var m = new Message();
        m.Add("cmd_id", "tournament_fight_search");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => SearchLeagueFightOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("tournament_fight_search", true);
    }
    /// <summary>
    /// Searchs the league fight ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void SearchLeagueFightOk(string m)
    {
        SetCommandFlag("tournament_fight_search", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
					// Parse user_model
					var um = sn ["user_model"];
					OnlineBuffer.Instance.ParseUserModel (um);
					var ucm = sn ["opponent_model"];
					OnlineBuffer.Instance.ParseEnemyModel (ucm,false);
		            // An opponent with units starts a PvP battle. An opponent with none is won at
		            // once through FinishBattle(1), with AutoVictory set.
		            if (OnlineBuffer.Instance.CurrentEnemy.GetUnitsCount() > 0)
		            {
		                LogController.Log("Start League Battle", LogController.LogType.Info);
		                MainController.AutoVictory = false;
		                MainController.CurrentBattleType = BattleType.PVP;
		                MainController.Instance.ToBattle();
		            }
		            else
		            {
		                LogController.Log("Autovictory", LogController.LogType.Info);
		                MainController.AutoVictory = true;
		                MainController.CurrentBattleType = BattleType.PVP;
		                MainController.Instance.FinishBattle(1);
		            }
        }
    }
    /// <summary>
    /// Finishs the league fight.
    /// </summary>
    /// <param name="enemy_id">Enemy id.</param>
    /// <param name="result">Result.</param>
    public void FinishLeagueFight(int enemy_id, int result)
    {
        string tff = "tournament_fight_finish";
        if (!IsCommandReady(tff)) return;

        // Gold and Provision are recorded before the request, so they still hold pre-battle values
        // when the reply updates Player.
        MainController.LastGoldValue = Player.Gold;
        MainController.LastCrystalsValue = Player.Provision;

        var m = new Message();
        m.Add("cmd_id", "tournament_fight_finish");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("opponent_id", enemy_id);
        m.Add("is_win", result);
        Action<string> callback = (res) => UpdateTournamentOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("tournament_fight_finish", true);
        // The result window opens immediately, without waiting for the reply.
        MainController.Instance.ShowBattleResult();
    }
    /// <summary>
    /// Finishs the tournament.
    /// </summary>
    public void FinishTournament()
    {
        string tr = "tournament_reward";
        if (!IsCommandReady(tr)) return;
        var m = new Message();
        m.Add("cmd_id", "tournament_reward");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        LogController.Log(m, LogController.LogType.Info);
        // League id and place are captured before the reward request changes them, for use after
        // the tournament ends.
        LeagueController.LastLeagueID = Player.LeagueID;
        LeagueController.LastLeaguePlace = LeagueController.Instance.GetPlayerPlace(UserID);
        Action<string> callback = (res) => FinishTournamentOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("tournament_reward", true);
    }
    /// <summary>
    /// Finishs the tournament ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void FinishTournamentOk(string m)
    {
        SetCommandFlag("tournament_reward", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            LeagueController.Instance.FinishTournament();
            if (OnLeagueUpdate != null)
                OnLeagueUpdate();
            OnlineBuffer.Instance.InvokeUpdate();
            LogController.Log("Tournament Finished!", LogController.LogType.Info);
        }
    }
    /// <summary>
    /// Saves the tournament defence army.
    /// </summary>
    /// <param name="Army">Army.</param>
    public void SaveTournamentDefenceArmy(List<ArmyInfo> Army)
    {
        string tds = "tournament_defence_save";
        if (!IsCommandReady(tds)) return;
        // The flag is set before the message is built, and cleared by TournamentDefenceArmySaved.
        SetCommandFlag(tds, true);
        var m = new Message();
        m.Add("cmd_id", "tournament_defence_save");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        string cs = string.Empty;
        string es = string.Empty;
        if (Army.Count > 0)
        {
            foreach (ArmyInfo unit in Army)
            {
                // Each unit becomes TypeID:x:z:SpawnOrder followed by a semicolon. Example: (3, x
                // 1, z 2, order 0) and (5, 4, 6, 1) give "3:1:2:0;5:4:6:1;".
                cs +=MutableString.Start.Add(unit.TypeID).Add( ":").Add(unit.pos.x).Add(":").Add(unit.pos.z).Add(":").Add(unit.SpawnOrder).Add(";").Build();
            }
            // The trailing semicolon is removed. An empty army sends an empty units field.
            es = cs.Remove(cs.Length - 1);
        }
        LogController.Log(cs, LogController.LogType.Info);
        m.Add("units", es);
        Action<string> callback = (res) => TournamentDefenceArmySaved(res);
        StartCoroutine(Request(m, callback));
    }
    /// <summary>
    /// Tournaments the defence army saved.
    /// </summary>
    /// <param name="m">The string.</param>
    public void TournamentDefenceArmySaved(string m)
    {
        // Clears the flag, then parses the user model and saved defence units when the reply has a
        // user model.
        SetCommandFlag("tournament_defence_save", false);

        LogController.Log("TournamentDefenceArmySaved", LogController.LogType.Info);
        var sn = JSONNode.Parse(m);
        LogController.Log(m, LogController.LogType.Info);
        if (sn["user_model"] != null)
        {   // Create user
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            var us = sn["user_defence_units"];
            OnlineBuffer.Instance.ParseTournamentDefenceUnits(us);
        }
        // Generate Units
        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion

    #region CHAT
    /// <summary>
    /// Updates the chat.
    /// </summary>
    public void UpdateChat()
    {
        // Requests global and locale chat. Each request is skipped if already in flight.
        GlobalChatGet();
        CountryChatGet();
    }
    /// <summary>
    /// Globals the chat send.
    /// </summary>
    /// <param name="message">Message.</param>
    public void GlobalChatSend(string message)
    {
        string gcs = "chat_global_send";
        if (!IsCommandReady(gcs)) return;
        var m = new Message();
        m.Add("cmd_id", gcs);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("message", message);
        Action<string> callback = (res) => GlobalChatSendOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(gcs, true);
    }
    /// <summary>
    /// Globals the chat send ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void GlobalChatSendOK(string m)
    {
        // The input field is reset when the send reply arrives, before any error check.
        SetCommandFlag("chat_global_send", false);
        ChatController.Instance.ResetInput();
        GlobalChatOK(m);
    }
    /// <summary>
    /// Globals the chat get.
    /// </summary>
    public void GlobalChatGet()
    {
        string gcg = "chat_global_get";
        if (!IsCommandReady(gcg)) return;
        var m = new Message();
        m.Add("cmd_id", gcg);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => GlobalChatGetOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(gcg, true);
    }
    /// <summary>
    /// Globals the chat get ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void GlobalChatGetOK(string m)
    {
        SetCommandFlag("chat_global_get", false);
        GlobalChatOK(m);
    }
    /// <summary>
    /// Globals the chat ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void GlobalChatOK(string m)
    {
        // Shared by the send and get replies; both carry the current messages list.
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            if (sn["messages"] != null)
            {
                ChatController.Instance.UpdateGlobalMessage(sn["messages"]);
            }
        }
    }
    /// <summary>
    /// Countrys the chat send.
    /// </summary>
    /// <param name="message">Message.</param>
    public void CountryChatSend(string message)
    {
        string ccs = "chat_locale_send";
        // Locale chat uses the key of the current language, so messages are grouped by the
        // player's language.
        string Locale = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
        if (!IsCommandReady(ccs)) return;
        var m = new Message();
        m.Add("cmd_id", ccs);
        m.Add("locale", Locale);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("message", message);
        Action<string> callback = (res) => CountryChatSendOK(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag(ccs, true);
    }
    /// <summary>
    /// Countrys the chat send ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void CountryChatSendOK(string m)
    {
        SetCommandFlag("chat_locale_send", false);
        ChatController.Instance.ResetInput();
        CountryChatOK(m);
    }
    /// <summary>
    /// Countrys the chat get.
    /// </summary>
    public void CountryChatGet()
    {
        string ccs = "chat_locale_get";
        string Locale = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
        if (!IsCommandReady(ccs)) return;
        var m = new Message();
        m.Add("cmd_id", ccs);
        m.Add("locale", Locale);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => CountryChatGetOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(ccs, true);
    }
    /// <summary>
    /// Countrys the chat get ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void CountryChatGetOK(string m)
    {
        SetCommandFlag("chat_locale_get", false);
        CountryChatOK(m);
    }
    /// <summary>
    /// Countrys the chat ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void CountryChatOK(string m)
    {
        // Clears chat_locale_get again, also when reached from the send path.
        string ccgArgs = "chat_locale_get";
        SetCommandFlag(ccgArgs, false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            if (sn["messages"] != null)
            {
                ChatController.Instance.UpdateCountryMessage(sn["messages"]);
            }
        }
    }
    #endregion

    #region ISLAND
    /// <summary>
    /// Preloads the island bundle.
    /// </summary>
    public void PreloadIsland(int IslandID) {
        // Subscribes OnIslandLoaded to the preload event on each call. Example: island 2 loads
        // Bundle_path + island_2.
        BundleController.OnBundlePreloaded += OnIslandLoaded;
        string filename = "island_" + IslandID;
        string path2 = BundleController.Bundle_path + filename;
        BundleController.Instance.PreLoadBundle(path2, BundleType.Island, false);
    }

	public void PreloadQuestGroup(int QuestGroupID)
	{
		// Works like PreloadIsland for quest bundles; group 3 loads quest_3.
		BundleController.OnBundlePreloaded += OnQuestGroupLoaded;
        string filename = "quest_" + QuestGroupID;
        string path2 = BundleController.Bundle_path + filename;
        BundleController.Instance.PreLoadBundle(path2, BundleType.Quests, false);
        LogController.Log("Start quest group loading:"+path2, LogController.LogType.Info);
    }


    public void OnIslandLoaded()
	{
        LogController.Log("Island sucessfuly preloaded", LogController.LogType.Info);
    }
		
	public void OnQuestGroupLoaded()
	{
        LogController.Log("Quests sucessfuly preloaded", LogController.LogType.Info);
    }

    /// <summary>
    /// Sets the user name.
    /// </summary> 
    /// <param name="new_name">New name.</param>
    public void SetUserName(string new_name)
    {
        // Skips the request while a rename is pending.
        if (!IsCommandReady("user_set_name")) return;
        var m = new Message();
        m.Add("cmd_id", "user_set_name");
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("name", new_name);
        Action<string> callback = (res) => SetUserNameOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("user_set_name", true);
    }
    /// <summary>
    /// Sets the user name ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void SetUserNameOk(string m)
    {
        SetCommandFlag("user_set_name", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Create user
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            // Generate Units
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion
    #region CLAN SYSTEM

    /// <summary>
    /// Creates the clan.
    /// </summary>
    /// <param name="n">name</param>
    /// <param name="description">Description.</param>
    /// <param name="join_type">Join type.</param>
    /// <param name="min_level">Minimal Level.</param>
    /// <param name="country_id">Country id.</param>
    public void CreateClan(string n, string description, int join_type, int min_level, int country_id)
    {
        string cc = "clan_create";
        // Skips the request while a create is pending. The reply shares EditClanOk with edit, join
        // and member changes.
        if (!IsCommandReady(cc)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_create");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("name", n);
        m.Add("description", description);
        m.Add("join_type", join_type);
        m.Add("join_min_level", min_level);
        m.Add("country_id", country_id);
        Action<string> callback = (res) => EditClanOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_create", true);
    }
    /// <summary>
    /// Edits the clan.
    /// </summary>
    /// <param name="desc">Desc.</param>
    /// <param name="join_type">Join type.</param>
    /// <param name="min_level">Minimal Level.</param>
    /// <param name="country_id">Country id.</param>
    public void EditClan(string desc, int join_type, int min_level, int country_id)
    {
        string ce = "clan_edit";
        // Skips the request while an edit is pending.
        if (!IsCommandReady(ce)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_edit");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("description", desc);
        m.Add("join_type", join_type);
        m.Add("join_min_level", min_level);
        m.Add("country_id", country_id);
        Action<string> callback = (res) => EditClanOk(res);
        
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_edit", true);
    }
    /// <summary>
    /// Edits the clan ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void EditClanOk(string m)
    {

        // Shared by create, edit, join and member-change replies, so it clears the create, edit
        // and join flags.
        SetCommandFlag("clan_create", false);
        SetCommandFlag("clan_edit", false);
        SetCommandFlag("clan_join", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            // clan_model is parsed unless it equals the text null.
            if (sn["clan_model"] != "null")
            {
                OnlineBuffer.Instance.ParseMyClan(sn["clan_model"]);
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();

        }
    }

    /// <summary>
    /// Joins the clan.
    /// </summary>
    /// <param name="clanID">Clan ID.</param>
    public void ClanJoin(int clanID)
    {
        string cj = "clan_join";
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_join");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_id", clanID);
        Action<string> callback = (res) => JoinClanOK(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_join", true);
    }

    /// <summary>
    /// Joins the clan ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void JoinClanOK(string m)
    {
        // EditClanOk runs only after this handler's own error check; the clan window then opens on
        // the player's clan.
        SetCommandFlag("clan_join", false);
        if (!CheckError(m))
        {
            EditClanOk(m);
            ClanWindow.Instance.OpenMyClan();
        }

    }
    /// <summary>
    /// Clans the leave.
    /// </summary>
    public void ClanLeave()
    {
        string cl = "clan_leave";
        if (!IsCommandReady(cl)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_leave");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => ClanLeaveOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_leave", true);
    }
    /// <summary>
    /// Clans the leave ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanLeaveOk(string m)
    {
        SetCommandFlag("clan_leave", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            // The user model and UI update run before CleanClanInfo, and then OnClanUpdate is
            // raised.
            OnlineBuffer.Instance.ParseUserModel(um);
            OnlineBuffer.Instance.InvokeUpdate();
            OnlineBuffer.Instance.CleanClanInfo();
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
        }
    }

    /// <summary>
    /// Gets the clan members.
    /// </summary>
    /// <param name="clan_id">Clan id.</param>
    public void GetClanMembers(int clan_id)
    {
        string cgm = "clan_get_members";
        // Skips the request while a members request is pending.
        if (!IsCommandReady(cgm)) return;
        var m = new Message();
        m.Add("cmd_id", cgm);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_id", clan_id);
        Action<string> callback = (res) => GetClanMembersOK(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag(cgm, true);
    }
    /// <summary>
    /// Gets the clan members ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void GetClanMembersOK(string m)
    {
        SetCommandFlag("clan_get_members", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            
            if (sn["clans_list"] != "null")
            {
                var ucm = sn["clans_list"];
                // clans_list holds one clan here. Its id decides whether it replaces the player's
                // own clan or is stored as another clan.
                int _clanID = ucm["id"].AsInt;
                if (_clanID == ClanController.Instance.ClanID)
                {
                    OnlineBuffer.Instance.ParseMyClan(ucm);
                }
                else
                {
                    //Parse Other Clan
                    OnlineBuffer.Instance.ParseOtherClan(ucm, true);
                }
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }

            // Both events are raised, so clan views and other-profile views refresh from one
            // reply.
            if (OnClanProfileLoaded != null)
            {
                OnClanProfileLoaded();
            }

            OnlineBuffer.Instance.InvokeUpdate();
            LogController.Log("Clan Members Updated", LogController.LogType.Info);

        }
    }
    /// <summary>
    /// Gets the clan list.
    /// </summary>
    public void ClanList()
    {
        string cl = "clan_list";
        // Skips the request while a list request is pending.
        if (!IsCommandReady(cl)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_list");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => ClanListOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_list", true);
    }
    /// <summary>
    /// Gets the clan members ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanListOk(string m)
    {
        SetCommandFlag("clan_list", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            var ucm = sn["clans_list"];
            OnlineBuffer.Instance.ParseClanList(ucm);
            if (OnClanListUpdate != null)
            {
                OnClanListUpdate();
            }
        }
    }
    /// <summary>
    /// Clans the search.
    /// </summary>
    public void ClanSearch(string clan_name, int min_level, int max_level, int min_glory, int max_glory, int min_members, int max_members, int join_type, int min_join_level, int country_id)
    {
        string cs = "clan_search";
        // All filters are sent as given, and ClanSearchOk parses the matches.
        if (!IsCommandReady(cs)) return;
        var m = new Message();
        m.Add("cmd_id", cs);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("name", clan_name);
        m.Add("min_level", min_level);
        m.Add("max_level", max_level);
        m.Add("min_glory", min_glory);
        m.Add("max_glory", max_glory);
        m.Add("min_members", min_members);
        m.Add("max_members", max_members);
        m.Add("join_type", join_type);
        m.Add("join_min_level", min_join_level);
        m.Add("country_id", country_id);

        Action<string> callback = (res) => ClanSearchOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_search", true);
    }
    /// <summary>
    /// Clans the search ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanSearchOk(string m)
    {
        SetCommandFlag("clan_search", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            var ucm = sn["clans_list"];
            OnlineBuffer.Instance.ParseClanSearch(ucm);
            if (OnClanSearchUpdate != null)
            {
                OnClanSearchUpdate();
            }
        }
    }
    /// <summary>
    /// Clans the send request.
    /// </summary>
    /// <param name="clan_id">Clan id.</param>
    public void ClanSendRequest(int clan_id)
    {
        string crs = "clan_request_send";
        if (!IsCommandReady(crs)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_request_send");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("target_clan_id", clan_id);
        // The join request always carries this fixed message text.
        m.Add("message", "Please take me to the clan");
        Action<string> callback = (res) => ClanSendRequestOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_request_send", true);
    }
    /// <summary>
    /// Clans the send r equest ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanSendRequestOk(string m)
    {
        SetCommandFlag("clan_request_send", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Clans the get request.
    /// </summary>
    public void GetClanRequests()
    {
        string csc = "clan_request_get";
        if (!IsCommandReady(csc)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_request_get");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => GetClanRequestsOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_request_get", true);
    }
    /// <summary>
    /// Clans the get request ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void GetClanRequestsOk(string m)
    {
        SetCommandFlag("clan_request_get", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            if (sn["user_model"] != "null")
            {
                // Parse user_model
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // Requests are parsed only when clan_requests is not the text null.
            var ucm = sn["clan_requests"];
            if (ucm != "null")
            {
                OnlineBuffer.Instance.ParseClanRequests(ucm);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Clans the accept request.
    /// </summary>
    /// <param name="request_id">Request ID.</param>
    public void ClanAcceptRequest(int request_id)
    {
        string cra = "clan_request_accept";
        if (!IsCommandReady(cra)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_request_accept");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_request_id", request_id);
        Action<string> callback = (res) => ClanAcceptRequestOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_request_accept", true);
    }
    /// <summary>
    /// Clans the accept request ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanAcceptRequestOk(string m)
    {
        SetCommandFlag("clan_request_accept", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            if (sn["user_model"] != "null")
            {
                // Parse user_model
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // Accepting a request can change the clan model and the pending requests, so both are
            // refreshed.
            if (sn["clan_model"] != "null")
            {
                OnlineBuffer.Instance.ParseMyClan(sn["clan_model"]);
            }
            if (sn["clan_requests"] != "null")
            {
                
                var cr = sn["clan_requests"];
                OnlineBuffer.Instance.ParseClanRequests(cr);
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Clans the decline request.
    /// </summary>
    /// <param name="request_id">Request ID.</param>
    public void ClanDeclineRequest(int request_id)
    {
        string cr = "clan_request_decline";
        if (!IsCommandReady(cr)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_request_decline");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_request_id", request_id);
        Action<string> callback = (res) => ClanDeclineRequestOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_request_decline", true);
    }
    /// <summary>
    /// Clans the decline request ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanDeclineRequestOk(string m)
    {
        SetCommandFlag("clan_request_decline", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != null)
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // The remaining requests replace the stored list before the clan event.
            var ucm = sn["clan_requests"];
            if (ucm != null)
            {
                OnlineBuffer.Instance.ParseClanRequests(ucm);
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Sends the clan invite.
    /// </summary>
    /// <param name="user_id">User ID.</param>
    /// <param name="message">Message.</param>
    public void SendClanInvite(int user_id, string message)
    {
        string cis = "clan_invite_send";
        if (!IsCommandReady(cis)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_invite_send");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("target_user_id", user_id);
        // The reply only refreshes the user model.
        m.Add("message", message); Action<string> callback = (res) => ClanInviteSendOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_invite_send", true);
    }
    /// <summary>
    /// Clans the invite send ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanInviteSendOk(string m)
    {
        SetCommandFlag("clan_invite_send", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Clans the invite decline.
    /// </summary>
    /// <param name="invite_id">Invite ID.</param>
    public void ClanInviteDecline(int invite_id)
    {
        string cid = "clan_invite_decline";
        if (!IsCommandReady(cid)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_invite_decline");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_invite_id", invite_id);
        Action<string> callback = (res) => ClanInviteDeclineOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_invite_decline", true);
    }
    /// <summary>
    /// Clans the invite decline ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanInviteDeclineOk(string m)
    {
        SetCommandFlag("clan_invite_decline", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // Invites are refreshed when the reply carries them.
            if (sn["clan_invites"] != "null")
            {
                var ui = sn["clan_invites"];
                OnlineBuffer.Instance.ParseClanInvites(ui);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Clans the invite accept.
    /// </summary>
    /// <param name="invite_id">Invite ID.</param>
    public void ClanInviteAccept(int invite_id)
    {
        string cia = "clan_invite_accept";
        if (!IsCommandReady(cia)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_invite_accept");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_invite_id", invite_id);
        Action<string> callback = (res) => ClanInviteAcceptOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_invite_accept", true);
    }
    /// <summary>
    /// Clans the invite accept ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanInviteAcceptOk(string m)
    {
        SetCommandFlag("clan_invite_accept", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // Accepting an invite joins the clan, so the clan model is parsed before the invites.
            if (sn["clan_model"] != "null")
            {
                OnlineBuffer.Instance.ParseMyClan(sn["clan_model"]);
            }
            if (sn["clan_invites"] != null)
            {
                var ui = sn["clan_invites"];
                OnlineBuffer.Instance.ParseClanInvites(ui);
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Clans the invite get.
    /// </summary>
    public void GetClanInvites()
    {
        string cig = "clan_invite_get";
        if (!IsCommandReady(cig)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_invite_get");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => GetClanInvitesOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_invite_get", true);
    }
    /// <summary>
    /// Clans the invite get ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void GetClanInvitesOk(string m)
    {
        SetCommandFlag("clan_invite_get", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            if (sn["user_model"] != "null")
            {
                var um = sn["user_model"];
                OnlineBuffer.Instance.ParseUserModel(um);
            }
            // The invite list is refreshed from clan_invites.
            if (sn["clan_invites"] != null)
            {
                var ui = sn["clan_invites"];
                OnlineBuffer.Instance.ParseClanInvites(ui);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Promotes the clan member.
    /// </summary>
    /// <param name="member_id">Member ID.</param>
    public void PromoteClanMember(int member_id)
    {
        string cmp = "clan_member_promote";
        // Promote, demote and kick all reply through ClanMemberChangeOk.
        if (!IsCommandReady(cmp)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_member_promote");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_member_id", member_id);
        Action<string> callback = (res) => ClanMemberChangeOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_member_promote", true);
    }
    /// <summary>
    /// Demotes the clan member.
    /// </summary>
    /// <param name="member_id">Member ID.</param>
    public void DemoteClanMember(int member_id)
    {
        string cmp = "clan_member_demote";
        if (!IsCommandReady(cmp)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_member_demote");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_member_id", member_id);
        Action<string> callback = (res) => ClanMemberChangeOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_member_demote", true);
    }
    /// <summary>
    /// Kicks the clan member.
    /// </summary>
    /// <param name="member_id">Member ID.</param>
    public void KickClanMember(int member_id)
    {
        string cmk = "clan_member_kick";
        if (!IsCommandReady(cmk)) return;
        var m = new Message();
        m.Add("cmd_id", "clan_member_kick");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_member_id", member_id);
        Action<string> callback = (res) => ClanMemberChangeOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("clan_member_kick", true);
    }
    /// <summary>
    /// Clans the invite decline ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanMemberChangeOk(string m)
    {
        // Clears all three member flags, then reuses EditClanOk to refresh the clan.
        SetCommandFlag("clan_member_promote", false);
        SetCommandFlag("clan_member_demote", false);
        SetCommandFlag("clan_member_kick", false);
        EditClanOk(m);
    }

    #endregion
    #region CLAN_CHAT
    /// <summary>
    /// Clans the send message.
    /// </summary>
    /// <param name="message">Message.</param>
    public void ClanChatSend(string message)
    {
        string ccs = "chat_clan_send";
        // Skips the request while a clan chat send is pending.
        if (!IsCommandReady(ccs)) return;
        var m = new Message();
        m.Add("cmd_id", ccs);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("message", message);
        Action<string> callback = (res) => ClanChatSendOK(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag(ccs, true);
    }
    /// <summary>
    /// Clans the chat send ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void ClanChatSendOK(string m)
    {
        SetCommandFlag("chat_clan_send", false);
        ChatController.Instance.ResetInput();
        ClanChatOK(m);
    }
    /// <summary>
    /// Clans the chat ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void ClanChatOK(string m)
    {
        // Shared by send and get replies; both carry the clan messages.
        if (!CheckError(m))
        {
            LogController.Log("ClanChatOK", LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            if (sn["messages"] != null)
            {
                ChatController.Instance.UpdateClanMessage(sn["messages"]);
            }
        }
    }
    /// <summary>
    /// Clans the chat get.
    /// </summary>
    public void ClanChatGet()
    {
        string ccs = "chat_clan_get";
        // Skips the request while a clan chat fetch is pending.
        if (!IsCommandReady(ccs)) return;
        var m = new Message();
        m.Add("cmd_id", ccs);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => ClanChatGetOK(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(ccs, true);
    }
    /// <summary>
    /// Clans the chat get ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void ClanChatGetOK(string m)
    {
        SetCommandFlag("chat_clan_get", false);
        ClanChatOK(m);
    }
    #endregion

    /// <summary>
    /// Step sent most recently, used for the analytics event in SetTutorialStepOK.
    /// </summary>
    int LastStepID;
    #region Tutorial Actions
    /// <summary>
    /// Sets the tutorial step.
    /// </summary>
    /// <param name="StepID">Step ID.</param>
    public void SetTutorialStep(int StepID)
    {
        // Completed steps are skipped, but the chain still moves on, so one completed step does
        // not stall the queue. Not gated by command flags.
        if (!OnlineBuffer.Instance.IsCompleteTutorialStep(StepID))
        {
            string s_ts = "tutorial_step";

            LastStepID = StepID;
            var m = new Message();
            m.Add("cmd_id", s_ts);
            m.Add("user_id", UserID);
            m.Add("auth_key", AuthKey);
            m.Add("tutorial_step_id", StepID);

            LogController.Log(m.debug_text, LogController.LogType.Info);

            Action<string> callback = (res) => SetTutorialStepOK(res);

            // Steps up to 320 show the blocking overlay until the reply arrives; higher steps do
            // not.
            if (StepID <= 320)
            {
                TutorialEngine.Instance.blockGO.SetActive(true);
            }
            StartCoroutine(Request(m, callback));
        }
        else
        {
            LogController.Log("Step:" + StepID + " already completed", LogController.LogType.Info);
            if (TutorialChain.Count > 0)
            {
                StartTutorialChain();
            }
        }
    }
    /// <summary>
    /// Sets the tutorial step ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void SetTutorialStepOK(string m)
    {
        LogController.Log(m, LogController.LogType.Info);
        // The overlay is hidden before the error check, so an error reply also unblocks input. The
        // chain continues only after a successful reply.
        TutorialEngine.Instance.blockGO.SetActive(false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);

            OnlineBuffer.Instance.ParseMyTutorials(sn["tutorial"]);
            GameAnalityc.SendEvent("Tutorial", new Dictionary<string, object> { { "step_name",   LastStepID.ToString()} });
            if (TutorialChain.Count > 0)
            {
                StartTutorialChain();
            }
        }
    }
    /// <summary>
    /// Rewards the tutorial.
    /// </summary>
    /// <param name="tutorID">Tutor ID.</param>
    public void RewardTutorial(int tutorID)
    {
        // Not gated by command flags. The reply refreshes the user, tutorials and units.
        string s_tr = "tutorial_reward";
        var m = new Message();
        m.Add("cmd_id", s_tr);
        m.Add("auth_key", AuthKey);
        m.Add("user_id", UserID);
        m.Add("user_tutorial_id", tutorID);
        Action<string> callback = (res) => RewardTutorialOK(res);
        StartCoroutine(Request(m, callback));
    }
    /// <summary>
    /// Rewards the tutorial ok.
    /// </summary>
    /// <param name="m">The string.</param>
    private void RewardTutorialOK(string m)
    {
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            OnlineBuffer.Instance.ParseMyTutorials(sn["tutorial"]);
            OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion

    #region Science Actions

    /// <summary>
    /// Upgrades the general science.
    /// </summary>
    /// <param name="ScienceID">Science ID.</param>
    public void UpgradeGeneralScience(int ScienceID)
    {
        string ssc = "science_common_upgrade";
        // Skips the request while a common science upgrade is pending.
        if (!IsCommandReady(ssc)) return;
        var m = new Message();
        m.Add("cmd_id", "science_common_upgrade");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("science_common_upgrade_id", ScienceID);
        Action<string> callback = (res) => UpgradeGeneralScienceOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m, LogController.LogType.Info);
        SetCommandFlag("science_common_upgrade", true);
    }
    /// <summary>
    /// Upgrades the general science ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void UpgradeGeneralScienceOk(string m)
    {
        SetCommandFlag("science_common_upgrade", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            var sc = sn["science_common"];
            OnlineBuffer.Instance.ParseUserCommonScience(sc);
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnScienceUpdate != null)
                OnScienceUpdate();

        }
    }
    /// <summary>
    /// Upgrades the unit science.
    /// </summary>
    /// <param name="science_id">Science ID.</param>
    public void UpgradeUnitScience(int science_id)
    {
        string ssc = "science_unit_upgrade";
        // Skips the request while a unit science upgrade is pending.
        if (!IsCommandReady(ssc)) return;
        var m = new Message();
        m.Add("cmd_id", "science_unit_upgrade");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("science_unit_upgrade_id", science_id);
        Action<string> callback = (res) => UpgradeUnitScienceOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("science_unit_upgrade", true);
    }
    /// <summary>
    /// Upgrades the unit science ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void UpgradeUnitScienceOk(string m)
    {
        SetCommandFlag("science_unit_upgrade", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);

            // War science is parsed only when science_unit is present.
            if (sn["science_unit"] != null)
            {
                var su = sn["science_unit"];
                OnlineBuffer.Instance.ParseUserWarScience(su);
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnWarScienceUpdate != null)
                OnWarScienceUpdate();
        }
    }
    #endregion

    /// <summary>
    /// Searchs the clan war.
    /// </summary>
    public void SearchClanWar()
    {
        string cj = "clan_war_join";
        // Skips the request while a war join is pending.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => SearchClanWarOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
        LogController.Log(m.debug_text, LogController.LogType.Info);
    }
    /// <summary>
    /// Searchs the clan war ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void SearchClanWarOk(string m)
    {
        SetCommandFlag("clan_war_join", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            if (sn["clan_war_model"] != null && sn["clan_war_model"] != "null")
            {
                var cwm = sn["clan_war_model"];
                if (cwm.Count > 0)
                {
                    OnlineBuffer.Instance.ParseMyClanWar(cwm);
                }
                else
                {
                    LogController.Log("Clan War is null", LogController.LogType.Info);
                }
            }
            else
            {
                LogController.Log("Clan War is null", LogController.LogType.Info);
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnClanWarUpdate != null)
            {
                OnClanWarUpdate();
            }
            // Sets the flag, then requests status; ClanWarUpdateOk sees the flag and requests the
            // war list once.
            NewClanJoin = true;
            ClanWarUpdate(ClanController.Instance.ClanID);
        }
    }
    /// <summary>
    /// Leaves the clan war.
    /// </summary>
	public void LeaveClanWar()
    {
        string cj = "clan_war_leave";
        // Skips the request while a war leave is pending.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => LeaveClanWarOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
        LogController.Log(m.debug_text, LogController.LogType.Info);
    }
    /// <summary>
    /// Leaves the clan war ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void LeaveClanWarOk(string m)
    {
        SetCommandFlag("clan_war_leave", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnClanWarUpdate != null)
            {
                OnClanWarUpdate();
            }
        }
    }
    /// <summary>
    /// Clans the war list.
    /// </summary>
    /// <param name="place_from">Place from.</param>
    /// <param name="place_to">Place to.</param>
    public void ClanWarList(int place_from, int place_to)
    {
        string cj = "clan_war_list";
        // Skips the request while a list request is pending. The reply fills match and list data
        // and raises both war events.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("place_from", 1);
        m.Add("place_to", 100);
        Action<string> callback = (res) => ClanWarListOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
        LogController.Log(m.debug_text, LogController.LogType.Info);
    }
    /// <summary>
    /// Clans the war list ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanWarListOk(string m)
    {
        SetCommandFlag("clan_war_list", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            if (sn["clan_wars_match"] != null && sn["clan_wars_match"] != "null")
            {
                var cwm = sn["clan_wars_match"];
                OnlineBuffer.Instance.ParseClanWarMatches(cwm);
            }
            if (sn["clan_wars_list"] != null && sn["clan_wars_list"] != "null")
            {
                var cwl = sn["clan_wars_list"];
                OnlineBuffer.Instance.ParseClanWarList(cwl);
            }

            OnlineBuffer.Instance.InvokeUpdate();
            if (OnClanWarUpdate != null)
            {
                OnClanWarUpdate();
            }
            if (OnClanWarListUpdate != null)
            {
                OnClanWarListUpdate();
            }
        }
    }
    /// <summary>
    /// Clans the war fight list.
    /// </summary>
	public void ClanWarFightList()
    {
        string cj = "clan_war_fight_list";
        // Skips the request while a fight list request is pending.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => ClanWarFightListOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
    }
    /// <summary>
    /// Clans the war fight list ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanWarFightListOk(string m)
    {
        string cj = "clan_war_fight_list";
        SetCommandFlag(cj, false);
        {
            var sn = JSONNode.Parse(m);
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            ClanInfo clan1 = null;
            ClanInfo clan2 = null;
            JSONNode c1mn = null;
            JSONNode c2mn = null;
            if (sn["clan_1_model"] != null && sn["clan_1_model"] != "null")
            {
                c1mn = sn["clan_1_model"];
                clan1 = OnlineBuffer.Instance.ParseClanModel(c1mn);
            }
            if (sn["clan_2_model"] != null && sn["clan_2_model"] != "null")
            {
                c2mn = sn["clan_2_model"];
                clan2 = OnlineBuffer.Instance.ParseClanModel(c2mn);

            }
            // Both clan models must be present. Clan1 is set to the player's clan: when
            // clan_1_model belongs to another clan, the two are swapped and its members are parsed
            // as enemies. Example: clan_1_model id 7 with own ClanID 9 goes to Clan2.
            if (clan1 != null && clan2 != null)
            {
                if (clan1.ClanID == ClanController.Instance.ClanID)
                {
                    ClanWarController.Instance.Clan1 = clan1;
                    ClanWarController.Instance.Clan2 = clan2;
                    var m1 = c1mn["members"];
                    OnlineBuffer.Instance.ParseClanMembers(m1, true);
                    var m2 = c2mn["members"];
                    OnlineBuffer.Instance.ParseClanMembers(m2, false);
                }
                else
                {
                    LogController.Log("My clan 2, Enemy Clan 1", LogController.LogType.Info);
                    ClanWarController.Instance.Clan1 = clan2;
                    ClanWarController.Instance.Clan2 = clan1;
                    var m2 = c2mn["members"];
                    OnlineBuffer.Instance.ParseClanMembers(m2, true);
                    var m1 = c1mn["members"];
                    OnlineBuffer.Instance.ParseClanMembers(m1, false);
                }
            }
            else
            {
                LogController.Log("Clan Models is null", LogController.LogType.Info);

            }
            // Fights are parsed only when the list has at least one entry.
            if (sn["clan_war_fights"] != null && sn["clan_war_fights"] != "null")
            {
                var cwm = sn["clan_war_fights"];
                if (cwm.Count > 0)
                {
                    OnlineBuffer.Instance.ParseClanWarFights(cwm);
                }
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnClanWarUpdate != null)
            {
                OnClanWarUpdate();
            }
        }
    }
    /// <summary>
    /// Finishs the clan fight.
    /// </summary>
    /// <param name="enemy_id">Enemy ID.</param>
    /// <param name="result">Result.</param>
	public void FinishClanFight(int enemy_id, int result)
    {
        string cj = "clan_war_fight_finish";

        // Gold and Provision are recorded even if the call then stops on a busy flag.
        MainController.LastGoldValue = Player.Gold;
        MainController.LastCrystalsValue = Player.Provision;

        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("opponent_user_id", enemy_id);
        m.Add("is_win", result);

        Action<string> callback = (res) => FinishClanFightOk(res);

        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
        // The result window opens immediately, without waiting for the reply.
        MainController.Instance.ShowBattleResult();
    }

    public void FinishClanFightOk(string m)
    {
        SetCommandFlag("clan_war_fight_finish", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            if (sn["clan_model"] != null && sn["clan_model"] != "null")
            {
                var ucm = sn["clan_model"];
                OnlineBuffer.Instance.ParseMyClan(ucm);
            }
            if (sn["clan_war_match"] != null && sn["clan_war_match"] != "null")
            {
                var cwm = sn["clan_war_match"];
                OnlineBuffer.Instance.UpdateMatch(cwm);
            }
            if (sn["clan_war_fights"] != null && sn["clan_war_fights"] != "null")
            {
                var cf = sn["clan_war_fights"];
                if (cf.Count > 0)
                {
                    OnlineBuffer.Instance.ParseFightInfo(cf);
                }
            }

            OnlineBuffer.Instance.InvokeUpdate();
            if (OnClanWarUpdate != null)
            {
                OnClanWarUpdate();
            }
        }
    }

    public void GetWarReward(int reward_id)
    {
        string cj = "clan_war_reward";
        // Skips the request while a reward claim is pending.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_war_reward_id", reward_id);
        Action<string> callback = (res) => GetWarRewardOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
    }
    public void GetWarRewardOk(string m)
    {
        string cj = "clan_war_reward";
        SetCommandFlag(cj, false);
        var sn = JSONNode.Parse(m);
        var um = sn["user_model"];
        if (um != null)
            OnlineBuffer.Instance.ParseUserModel(um);
        // Rewards are parsed when present, then the war views refresh.
        if (sn["clan_war_rewards"] != null && sn["clan_war_rewards"] != "null")
        {
            OnlineBuffer.Instance.ParseClanWarReward(sn["clan_war_rewards"]);
        }
        OnlineBuffer.Instance.InvokeUpdate();
        if (OnClanWarUpdate != null)
        {
            OnClanWarUpdate();
        }
    }

    /// <summary>
    /// Clans the war update.
    /// </summary>
    /// <param name="clanID">Clan ID.</param>
    public void ClanWarUpdate(int clanID)
    {
        string cj = "clan_war_status";
        // Skips the request while a status request is pending.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("clan_id", clanID);
        Action<string> callback = (res) => ClanWarUpdateOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
        LogController.Log(m.debug_text, LogController.LogType.Info);
    }
    /// <summary>
    /// Clans the war update ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void ClanWarUpdateOk(string m)
    {
        SetCommandFlag("clan_war_status", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            if (sn["clan_war"] != null && sn["clan_war"] != "null")
            {
                var cwm = sn["clan_war"];
                if (cwm.Count > 0)
                {
                    OnlineBuffer.Instance.ParseMyClanWar(cwm);
                }
                else
                {
                    LogController.Log("clan war is null", LogController.LogType.Info);
                }
            }
            else
            {
                LogController.Log("clan war is null", LogController.LogType.Info);
            }
            // The phase is stored on ClanWarController before the update events.
            int phase = sn["clan_war_phase"].AsInt;
            ClanWarController.Instance.Phase = phase;
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnClanWarUpdate != null)
            {
                OnClanWarUpdate();
            }
            // After a new war join, the list is requested once and the flag cleared.
            if (NewClanJoin)
            {
                ClanWarController.Instance.RequestListUpdate();
                NewClanJoin = false;
            }
        }
    }
    /// <summary>
    /// Searchs the clan war fight.
    /// </summary>
    public void SearchClanWarFight()
    {
        string cj = "clan_war_fight_search";
        // Skips the request while a war fight search is pending.
        if (!IsCommandReady(cj)) return;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        Action<string> callback = (res) => SearchClanWarFightOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(cj, true);
    }
    /// <summary>
    /// Searchs the clan war fight ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void SearchClanWarFightOk(string m)
    {
        SetCommandFlag("clan_war_fight_search", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            if (um != null)
                OnlineBuffer.Instance.ParseUserModel(um);
            // Parse user_city_model
            var ucm = sn["opponent_model"];
            OnlineBuffer.Instance.ParseEnemyModel(ucm, false);
            // Same choice as the league search: an opponent with units starts a battle, and an
            // empty army is won at once.
            if (OnlineBuffer.Instance.CurrentEnemy.GetUnitsCount() > 0)
            {
                LogController.Log("Start Clan War Battle", LogController.LogType.Info);
                MainController.AutoVictory = false;
                MainController.CurrentBattleType = BattleType.ClanWar;
                MainController.Instance.ToBattle();
            }
            else
            {
                LogController.Log("Autovictory", LogController.LogType.Info);
                MainController.AutoVictory = true;
                MainController.CurrentBattleType = BattleType.ClanWar;
                MainController.Instance.FinishBattle(1);
            }
        }
    }

    #region Island

    /// <summary>
	/// Sets the island.
	/// </summary>
	/// <param name="islandID">Island ID.</param>
	public void SetIsland(int islandID)
    {
        // Skips the request while an island change is pending.
        if (!IsCommandReady("island_change")) return;
        UserName = name;
        var m = new Message();
        m.Add("cmd_id", "island_change");
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("island_id", islandID);
        Action<string> callback = (res) => SetIslandOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("island_change", true);
    }
    
    /// <summary>
    /// Sets the island.
    /// </summary>
    /// <param name="m">The string.</param>
    public void SetIslandOk(string m)
    {
        SetCommandFlag("island_change", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            OnlineBuffer.Instance.InvokeUpdate();
            // The map is rebuilt for the new island before the map, event and island events are
            // raised.
            MapController.Instance.MapLoaded = false;
            LoadMap();
            OnlineBuffer.Instance.InvokeMapUpdate();
            if (OnMapUpdated != null)
                OnMapUpdated();

            if (OnEventsUpdate != null)
                OnEventsUpdate();
            if (OnIslandChange != null)
                OnIslandChange();
            PreloadIsland(Player.IslandID);

            LogController.Log("Island checkpoint " + BalanceController.Instance.storylineIslandsCheckpoints[Player.IslandID], LogController.LogType.Info);
            LogController.Log("Cur story "+Player.Instance.currentStorylineStepID, LogController.LogType.Info);

            // Example: checkpoint 12 with current step 8 moves the story to step 12 and starts it;
            // with current step 15 nothing happens. The checkpoint list is indexed by IslandID, so
            // it needs an entry for each island id.
            if(BalanceController.Instance.storylineIslandsCheckpoints[Player.IslandID]>=Player.Instance.currentStorylineStepID)
            {
                Player.Instance.currentStorylineStepID = BalanceController.Instance.storylineIslandsCheckpoints[Player.IslandID];
                StartStoryline();
            }

            
        }
    }
    #endregion

    /// <summary>
    /// Hwid the specified isLogin.
    /// </summary>
    /// <param name="isLogin">If set to <c>true</c> is login.</param>
    private void HWID(bool isLogin)
    {
        // Identifies the device by SystemInfo.deviceUniqueIdentifier. isLogin chooses between
        // login_hwid and register_hwid.
        var m = new Message();
        m.Add("cmd_id", (isLogin) ? "login_hwid" : "register_hwid");
        m.Add("security_key", SecurityKey);
        m.Add("hwid", SystemInfo.deviceUniqueIdentifier);
        m.Add("platform", 1);
        LogController.Log((isLogin) ? "login_hwid" : "register_hwid", LogController.LogType.Info);
        Action<string> callback = (res) => HWIDOK(res);
        StartCoroutine(Request(m, callback));
    }
    /// <summary>
    /// Hwids the ok.
    /// </summary>
    /// <param name="result">Result.</param>
    private void HWIDOK(string result)
    {
        LogController.Log(result, LogController.LogType.Info);
        if (!CheckError(result))
        {
            var sn = JSONNode.Parse(result);
            // A reply without user_id is treated as a full login reply and passed to LoginOk, then
            // UserID is read from the game state's user model. A reply with user_id stores it and
            // logs in by id. An error reply retries as a registration.
            if (string.IsNullOrEmpty(sn["user_id"]))
            {
                LoginOk(result);
                UserID = sn["gamestate"]["user_model"]["id"].AsInt;
                return;
            }
            else
                PlayerPrefs.SetString("user_id", sn["user_id"]);
            BeginLoginSimpleID();
        }
        else
        {
            HWID(false);
        }
    }
    #region MAGIC
    /// <summary>
    /// Magics the select.
    /// </summary>
    /// <param name="SpellID">Spell ID.</param>
    public void MagicSelect(int SpellID)
    {
        // Skips the request while a select is pending.
        if (!IsCommandReady("magic_select")) return;
        UserName = name;
        var m = new Message();
        m.Add("cmd_id", "magic_select");
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("user_magic_id", SpellID);
        LogController.Log(m.debug_text, LogController.LogType.Info);
        Action<string> callback = (res) => MagicSelectOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("magic_select", true);
    }
    /// <summary>
    /// Magics the select ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void MagicSelectOk(string m)
    {
        SetCommandFlag("magic_select", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            OnlineBuffer.Instance.InvokeUpdate();
            var mg = sn["magic"];
            OnlineBuffer.Instance.ParseMagic(mg);
            // Selection changes raise OnMagicSelect, and a command sound plays after the magic
            // data is parsed.
            if (OnMagicSelect != null)
            {
                OnMagicSelect();
            }
            SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.CommandActivate);
        }
    }
    /// <summary>
    /// Magics the de select.
    /// </summary>
    /// <param name="SpellID">Spell ID.</param>
    public void MagicDeselect(int SpellID)
    {
        // Skips the request while a deselect is pending.
        if (!IsCommandReady("magic_deselect")) return;
        UserName = name;
        var m = new Message();
        m.Add("cmd_id", "magic_deselect");
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("user_magic_id", SpellID);
        LogController.Log(m.debug_text, LogController.LogType.Info);
        Action<string> callback = (res) => MagicDeSelectOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag("magic_deselect", true);
    }
    /// <summary>
    /// Magics the de select ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void MagicDeSelectOk(string m)
    {
        SetCommandFlag("magic_deselect", false);
        if (!CheckError(m))
        {
            LogController.Log(m, LogController.LogType.Info);
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            OnlineBuffer.Instance.InvokeUpdate();
            var mg = sn["magic"];
            OnlineBuffer.Instance.ParseMagic(mg);
            // Deselection also raises OnMagicSelect, so one subscriber covers both changes.
            if (OnMagicSelect != null)
            {
                OnMagicSelect();
            }
            SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.CommandDeactivate);
        }
    }
    /// <summary>
    /// Magics the upgrade.
    /// </summary>
    /// <param name="SpellID">Spell ID.</param>
    public void MagicUpgrade(int SpellID)
    {
        // Skips the request while an upgrade is pending. This command sends magic_id rather than
        // user_magic_id.
        if (!IsCommandReady("magic_upgrade")) return;

        UserName = name;
        var m = new Message();
        m.Add("cmd_id", "magic_upgrade");
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("magic_id", SpellID);
        Action<string> callback = (res) => MagicUpgradeOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m.DataForm, LogController.LogType.Info);
        SetCommandFlag("magic_upgrade", true);
    }
    /// <summary>
    /// Magics the upgrade ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void MagicUpgradeOk(string m)
    {
        SetCommandFlag("magic_upgrade", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // Parse user_model
            var um = sn["user_model"];
            OnlineBuffer.Instance.ParseUserModel(um);
            var mg = sn["magic"];
            OnlineBuffer.Instance.ParseMagic(mg);
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnMagicUpdate != null)
            {
                OnMagicUpdate();
            }
            SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.CommandUpgrade);
        }
    }
    #endregion

    public void processBuy(string bundle, string signed_data, string receipt, string purchaseToken = "")
    {
        // Routes by substring of the product id, and the first match wins: five goes to chains,
        // chest to chests, worker to builders, and anything else is a plain item, treated as a
        // stock offer when it contains sale. Example: an id containing both chest and sale goes to
        // the chest purchase.
        if (bundle.Contains("five"))
        {
            BuyChainReal(signed_data, receipt, purchaseToken);
        }
        else if (bundle.Contains("chest"))
        {
            BuyDeailyChest(signed_data, receipt, purchaseToken);
        }
        else if (bundle.Contains("worker"))
        {
            BuyBuilder(signed_data, receipt, purchaseToken);
        }
        else
        {
             buyItem(signed_data, receipt, bundle.Contains("sale"), purchaseToken);
        }
    }
   



    void buyItem(string signed_data, string receipt, bool isStock, string purchaseToken = "")
    {
        // The chosen command is remembered in purshaseCommand, so buyRespronce can clear its flag
        // and recognize stock purchases.
        purshaseCommand = isStock ? "inapp_stock_android" : "inapp_android";
        if (!IsCommandReady(purshaseCommand)) return;
        // For Android
        var m = new Message();
        m.Add("cmd_id", purshaseCommand);
        m.Add("auth_key", AuthKey);
        m.Add("user_id", UserID.ToString());
        GenerateInappMessage(ref m, signed_data, receipt, purchaseToken);
        if (isStock)
        {
            // Stock purchases also send the id of the current stock offer.
            m.Add("user_stock_id", StockController.userStock.id);
        }
        LogController.Log(string.Format("Send buy Responce: {0}", m.debug_text), LogController.LogType.Info);
        Action<string> callback = (res) => buyRespronce(res);
        StartCoroutine(Request(m, callback));
    }

    public void buyRespronce(string result)
    {
        SetCommandFlag(purshaseCommand, false);
        LogController.Log(string.Format("Buy Responce: {0}", result), LogController.LogType.Info);
        if (!CheckError(result))
        {
            GameAnalityc.ChangeUserProps("num_purchases", 1);
            var sn = JSONNode.Parse(result);
            if (sn["user_model"] != null)
            {
                OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
                OnlineBuffer.Instance.InvokeUpdate();
                // Stock purchases also refresh units and reset the stored stock to a new empty
                // StockData.
                if (purshaseCommand.Contains("stock"))
                {
                    OnlineBuffer.Instance.ParseUserUnits(sn["units_list"]);
                    StockController.userStock = new StockController.StockData();
                }
                // The transaction is closed with the product_id returned by the server.
                ShopController.Instance.EndTransaction((string)sn["product_id"]);
                Interface.Instance.OnPurchaseSuccess();
            }
        }
    }

    /// <summary>
    /// Gets the top leaderboard by lvl.
    /// </summary>
    /// <param name="CountryCode">Country code.</param>
    public void GetTopLeaderboardByLvl(string CountryCode)
    {
        string cj = "user_leaderboard_level";
        // Skips the request while a level leaderboard request is pending. The country is sent in
        // the contry_code field.
        if (!IsCommandReady(cj)) return;
        UserName = name;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("contry_code", CountryCode);
        Action<string> callback = (res) => GetTopLeaderboardLevelOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m.DataForm, LogController.LogType.Info);
        SetCommandFlag(cj, true);
    }
    /// <summary>
    /// Gets the top leaderboard level ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void GetTopLeaderboardLevelOk(string m)
    {
        SetCommandFlag("user_leaderboard_level", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            var users_list = sn["users_list"];
            OnlineBuffer.Instance.ParseTopLevelList(users_list);
            if (OnTopListUpdate != null)
            {
                OnTopListUpdate();
            }
        }
    }
    /// <summary>
    /// Gets the top leaderboard by throphy.
    /// </summary>
    /// <param name="CountryCode">Country code.</param>
    public void GetTopLeaderboardByThrophy(string CountryCode)
    {
        string cj = "user_leaderboard_trophies";
        // Skips the request while a trophy leaderboard request is pending. The reply is parsed by
        // the same list parser as levels.
        if (!IsCommandReady(cj)) return;
        UserName = name;
        var m = new Message();
        m.Add("cmd_id", cj);
        m.Add("user_id", UserID.ToString());
        m.Add("auth_key", AuthKey);
        m.Add("contry_code", CountryCode);
        Action<string> callback = (res) => GetTopLeaderboardThrophyOk(res);
        StartCoroutine(Request(m, callback));
        LogController.Log(m.DataForm, LogController.LogType.Info);
        SetCommandFlag(cj, true);
    }
    /// <summary>
    /// Gets the top leaderboard trophy ok.
    /// </summary>
    /// <param name="m">The string.</param>
    public void GetTopLeaderboardThrophyOk(string m)
    {
        SetCommandFlag("user_leaderboard_trophies", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            var users_list = sn["users_list"];
            OnlineBuffer.Instance.ParseTopLevelList(users_list);
            if (OnTopListUpdate != null)
            {
                OnTopListUpdate();
            }
        }
    }
    /// <summary>
    /// Requests the profile.
    /// </summary>
    /// <param name="id">User id.</param>
    public void RequestProfile(int id)
    {
        string s_up = "user_get_profile";
        // Skips the request while a profile request is pending.
        if (!IsCommandReady(s_up)) return;

        var m = new Message();
        m.Add("cmd_id", s_up);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("profile_user_id", id);
        Action<string> callback = (res) => ReceiveProfileOk(res);
        StartCoroutine(Request(m, callback));
        SetCommandFlag(s_up, true);
    }
    public void ReceiveProfileOk(string m)
    {
        SetCommandFlag("user_get_profile", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            // The whole reply is the profile. It is parsed as the enemy model and enemy clan
            // before the window opens.
            OnlineBuffer.Instance.ParseEnemyModel(sn, false);
            OnlineBuffer.Instance.ParseEnemyClanModel(sn);


            Interface.Instance.OpenOtherProfileWindow();
        }
    }


    #region STORYLINE

    public void SendStorylineStep(int storylineID)
    {
        string s_up = "storyline_progress";
        // Skips the request while a storyline step is pending.
        if (!IsCommandReady(s_up)) return;
        var m = new Message();
        m.Add("cmd_id", s_up);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("storyline_result_id", storylineID);
        StartCoroutine(Request(m, (res) => SendStorylineStepOK(res)));
        SetCommandFlag(s_up, true);
    }

    private void SendStorylineStepOK(string m)
    {

        SetCommandFlag("storyline_progress", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
            // The storyline is parsed before StorylineController is told to update.
            OnlineBuffer.Instance.ParseStoryLine(sn["storyline"]);
            StorylineController.StoryLineUpdate();
        }
    }

    #endregion

    #region RUSH

    public void LoadRush()
    {
        string cmdKey = "rush_list";
        // Skips the request while the rush list is loading.
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        StartCoroutine(Request(m, (res) => LoadRushOK(res)));
        SetCommandFlag(cmdKey, true);
    }

    private void LoadRushOK(string m)
    {
        SetCommandFlag("rush_list", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            OnlineBuffer.Instance.ParseRush(sn["rush_list"]);
            ServerController.OnRushLoaded.InvokeSafe();
        }
    }

    /// <summary>
    /// Selects which rush command SearchRushOpponent sends.
    /// </summary>
    public enum RushSearchType { SEARCH, RESEARCH, REVENGE };
    public void SearchRushOpponent(RushSearchType searchType, int opponentID = 0)
    {
        // SEARCH sends rush_search, RESEARCH sends rush_research, and REVENGE sends
        // rush_fight_revenge with the opponent id added.
        string cmdKey = searchType == RushSearchType.RESEARCH ? "rush_research" : searchType == RushSearchType.REVENGE ? "rush_fight_revenge" : "rush_search";
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        if(searchType == RushSearchType.REVENGE)
        {
            m.Add("opponent_id", opponentID);
        }
        StartCoroutine(Request(m, (res) => SearchRushOpponentOK(res)));
        SetCommandFlag(cmdKey, true);
    }

    private void SearchRushOpponentOK(string m)
    {
        // Shared by the three search commands, so all three flags are cleared.
        SetCommandFlag("rush_search", false);
        SetCommandFlag("rush_research", false);
        SetCommandFlag("rush_fight_revenge", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            OnlineBuffer.Instance.InvokeUpdate();
            var ucm = sn["opponent_model"];
            OnlineBuffer.Instance.ParseEnemyModel(ucm, true, true);
            // The four ratings by star count, 0 to 3, go into rushReputation slots 0 to 3.
            RushController.Instance.rushReputation[0] = sn["opponent_rating_no_star"].AsInt;
            RushController.Instance.rushReputation[1] = sn["opponent_rating_one_star"].AsInt;
            RushController.Instance.rushReputation[2] = sn["opponent_rating_two_star"].AsInt;
            RushController.Instance.rushReputation[3] = sn["opponent_rating_three_star"].AsInt;

            RushController.Instance.rushGolddMax = sn["opponent_gold_available"].AsInt;

            OnRushSearch.InvokeSafe();
            Interface.Instance.RushOpponentWindowState(true);
            Player.rushInfo.CashAttacker();
        }
    }

    public void RushFightFinish(int opponent_id, int result)
    {
        string cmdKey = "rush_fight_finish";
        // A result of 1 reports 3 stars and 100 percent; any other result reports 0 and 0.
        int starsCount = result == 1 ? 3 : 0;
        int percentsCount = result == 1 ? 100 : 0;
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("opponent_id", opponent_id);
        m.Add("is_win", result);
        m.Add("stars_count", starsCount);
        m.Add("percents_count", percentsCount);
        SetCommandFlag(cmdKey, true);
        StartCoroutine(Request(m, (res) => RushFightFinishOK(res)));

        // StartCoroutine returns at Request's first yield and the reply comes later, so these
        // values are recorded before the reply updates Player.
        MainController.LastGoldValue = Player.Gold;
        MainController.LastCrystalsValue = Player.Provision;

        MainController.Instance.ShowBattleResult();
    }

    private void RushFightFinishOK(string m)
    {
        SetCommandFlag("rush_fight_finish", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
                OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
        }
    }

    #region GOLD_RATING

    public void RushRating(int raingType)
    {
        // Refuses while any of the three leaderboard commands is in flight. raingType picks week
        // (0), total (1) or rating (2); any other value throws IndexOutOfRangeException.
        string[] cmdKeys = {"user_leaderboard_rush_week", "user_leaderboard_rush_total", "user_leaderboard_rush_rating" };
        for (int i = 0; i < cmdKeys.Length; i++)
        {
            if (!IsCommandReady(cmdKeys[i])) return;
        }
        var m = new Message();
        m.Add("cmd_id", cmdKeys[raingType]);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        StartCoroutine(Request(m, (res) => RushRatingOK(res)));
        SetCommandFlag(cmdKeys[raingType], true);
    }

    private void RushRatingOK(string m)
    {
        // Any of the three commands can reply here, so all three flags are cleared.
        string[] cmdKeys = { "user_leaderboard_rush_week", "user_leaderboard_rush_total", "user_leaderboard_rush_rating" };
        for (int i = 0; i < cmdKeys.Length; i++)
        {
            SetCommandFlag(cmdKeys[i], false);
        }
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            // users_list is serialized again and parsed by JsonHelper into RushRatingUser objects.
            OnRushRatingUpdate(JsonHelper.FromJson<RushRatingUser>(sn["users_list"].ToString()));
        }
    }

    #endregion

    public void UserFightControl()
    {
        string cmdKey = "user_fight_control";
        // Skips the request while a fight control request is pending.
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        StartCoroutine(Request(m, (res) => UserFightControlOK(res)));
    }
    private void UserFightControlOK(string m)
    {
        SetCommandFlag("user_fight_control", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
        }
    }

    #endregion
    #region SUPPORT

    public void SendSupport(string message, string targetMail, Action<string> cb)
    {
        // The caller's callback is passed straight to Request, so it receives the raw reply
        // without CheckError. The current log buffer is attached to the message.
        var m = new Message();
        m.Add("cmd_id", "user_support");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("message", message);
        m.Add("log_buffer",LogController.LogBufffer);
        m.Add("email", targetMail);
        StartCoroutine(Request(m, cb));

    }
    #endregion

    #region Expedition

    /// <summary>
    /// Set when an expedition command is sent and cleared when ExpeditionCB handles its reply.
    /// </summary>
    private string lastExpeditionCommand = string.Empty;

    string ExpeditionServerUnits(List<NewExpeditionWindow.ExpeditionSlotRequestData> units)
    {
        // Turns slot requests into a JSON array of the player's units. For each slot it takes up
        // to unitsCount units with a matching unitID, in dictionary enumeration order, and no user
        // unit is used for two slots. Example: slot 2 asking for two of type 5, with units 10
        // (type 5), 11 (type 3) and 12 (type 5), gives entries for 10 and 12, each with slot_id 2.
        string result = "[";
        Dictionary<int, Player.UserUnitInfo> tmpUserUnits = new Dictionary<int, Player.UserUnitInfo>(Player.UserUnits);
        List<int> owmemmyDeleteDummy = new List<int>();
        for (int i = 0; i < units.Count; i++)
        {
            int iterNum = units[i].unitsCount;
            foreach (KeyValuePair<int, Player.UserUnitInfo> userUnit in tmpUserUnits)
            {
                if (units[i].unitID == userUnit.Value.unitID && !owmemmyDeleteDummy.Contains(userUnit.Key))
                {
                    result += MutableString.Start
                        .Add("{")
                            .Add("\"user_unit_id\"").Add(":").Add(userUnit.Key).Add(",")
                            .Add("\"unit_id\"").Add(":").Add(userUnit.Value.unitID).Add(",")
                            .Add("\"donate_unit_id\"").Add(":").Add(0).Add(",")
                            .Add("\"slot_id\"").Add(":").Add(units[i].slotNumber)
                        .Add("},")
                    .ToString();
                    owmemmyDeleteDummy.Add(userUnit.Key);
                    iterNum--;
                    if(iterNum==0)
                    {
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < owmemmyDeleteDummy.Count; i++)
        {
            tmpUserUnits.Remove(owmemmyDeleteDummy[i]);
        }
        // Drops the comma after the last object before closing the array.
        result = result.Remove(result.Length - 1);
        result += "]";
        return result;
    }

    string ExpeditionServerCommanders(List<NewExpeditionWindow.ExpeditionSlotRequestData> commanders)
    {
        // Example: ids 4, -1 and 7 give [4,7]. Negative ids are skipped, and no usable ids give
        // [].
        string result = "[";
        for (int i = 0; i < commanders.Count; i++)
        {
            if(commanders[i].unitID<0)continue;
            result += MutableString.Start.Add(commanders[i].unitID).Add(",").ToString();            
        }
        if (result.EndsWith(","))
            result = result.Remove(result.Length - 1);
        result += "]";
        return result;
    }

    public void ExpeditionStart(List<NewExpeditionWindow.ExpeditionSlotRequestData> units, List<NewExpeditionWindow.ExpeditionSlotRequestData> commanders)
    {
        string cmdKey = "expedition_start";
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        // Both lists are Base64 of their UTF-8 JSON, the same encoding EasyCrypt uses.
        string unitStr = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ExpeditionServerUnits(units)));
        string commandStr = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ExpeditionServerCommanders(commanders)));
        LogController.Log(ExpeditionServerCommanders(commanders), LogController.LogType.Info);
        LogController.Log(commandStr, LogController.LogType.Info);
        m.Add("units", unitStr);
        m.Add("commanders", commandStr);
        StartCoroutine(Request(m, (res) => ExpeditionCB(res)));
        lastExpeditionCommand = cmdKey;
        SetCommandFlag(cmdKey, true);
    }

    public void ExpeditionAction(int expeditionID, string expeditionCommand)
    {
        // The command name comes from the caller. ExpeditionCB clears the flags for start,
        // abandon, returndonate, return and finish.
        string cmdKey = expeditionCommand;
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_expedition_id", expeditionID);
        StartCoroutine(Request(m, (res) => ExpeditionCB(res)));
        lastExpeditionCommand = cmdKey;
        SetCommandFlag(cmdKey, true);
    }

    private void ExpeditionCB(string m)
    {
        SetCommandFlag("expedition_start", false);
        SetCommandFlag("expedition_abandon", false);
        SetCommandFlag("expedition_returndonate", false);
        SetCommandFlag("expedition_return", false);
        SetCommandFlag("expedition_finish", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            OnlineBuffer.Instance.ParseUserUnits(sn["user_units"]);
            OnlineBuffer.Instance.ParseExpeditions(sn["expeditions"]);
            OnlineBuffer.Instance.ParseExpeditionsCommanders(sn["expedition_commanders"]);
            // Reopens the expedition window with -1 after the new expedition data is parsed.
            ExpeditionController.Instance.OpenExpeditionWindow(-1);
            OnlineBuffer.Instance.InvokeUpdate();
        }
        lastExpeditionCommand = string.Empty;
    }

    public void ExpeditionBuyCommander()
    {
        string cmdKey = "expedition_commander_purchase";
        // Skips the request while a commander purchase is pending.
        if (!IsCommandReady(cmdKey)) return;
        var m = new Message();
        m.Add("cmd_id", cmdKey);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        StartCoroutine(Request(m, (res) => ExpeditionBuyCommanderCB(res)));
        SetCommandFlag(cmdKey, true);
    }

    private void ExpeditionBuyCommanderCB(string m)
    {
        SetCommandFlag("expedition_commander_purchase", false);
        if (!CheckError(m))
        {
            var sn = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
            OnlineBuffer.Instance.ParseExpeditionsCommanders(sn["expedition_commanders"]);
			OnCommanderBought.InvokeSafe();
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion

    public void LoadMap()
    {
        // Loads map data, clears hexes and the old map, sets the island and initializes. LoginOk
        // and SetIslandOk call it after parsing the user model, so Player.IslandID is current.
        Storage.Instance.LoadCurrentMap();
        MapController.Instance.CleanHexes();
        MapController.Instance.CleanMap();
        MapController.Instance.IslandID = Player.IslandID;
        MapController.Instance.InitializeMap();
    }
    /// <summary>
    /// Times to date time.
    /// </summary>
    /// <returns>The date time.</returns>
    /// <param name="time">Time.</param>
    public static System.DateTime toDateTime(double time)
    {
        System.DateTime dtDateTime = new System.DateTime();
        dtDateTime = dtDateTime.AddSeconds(time);
        dtDateTime = dtDateTime.ToLocalTime();
        return dtDateTime;
    }

	/// <summary>
	/// Last purchase command sent. buyRespronce clears its flag and checks it for stock purchases.
	/// </summary>
	string purshaseCommand;

	public void ObtainDailyBonus()
	{
		string cmdKey = "user_bonus_obtain";
		// Skips the request while a bonus claim is pending. Gold and Provision are recorded before
		// the reply changes them.
		if (!IsCommandReady(cmdKey)) return;
		var m = new Message();
		LogController.Log("Chest "+OnlineBuffer.Instance.dailyBonusController.NextBonusData.dailyBonusID, LogController.LogType.Info);
		MainController.LastGoldValue = Player.Gold;
		MainController.LastCrystalsValue = Player.Provision;
		m.Add("cmd_id", cmdKey);
		m.Add("user_id", UserID);
		m.Add("auth_key", AuthKey);
		m.Add("user_bonus_id", OnlineBuffer.Instance.dailyBonusController.NextBonusData.serverBonusID);
		StartCoroutine(Request(m, (res) => ObtainDailyBonusCB(res)));
		SetCommandFlag(cmdKey, true);
	}

	private void ObtainDailyBonusCB(string m)
	{
		SetCommandFlag("user_bonus_obtain", false);
		if (!CheckError(m))
		{
			var sn = JSONNode.Parse(m);
			OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
			OnlineBuffer.Instance.InvokeUpdate();
			// The last entry of daily_bonus is parsed as the next bonus; an empty array gives
			// index -1.
			OnlineBuffer.Instance.dailyBonusController.Parse(sn["daily_bonus"][sn["daily_bonus"].Count-1]);
			DailyChest.OnChestOpened.InvokeSafe();
		}
	}


	#region Builders


	public void BuyBuildersDonate(int builderID)
	{
		string cmdKey = "inapp_builder_donate";
		// Skips the request while a builder purchase is pending.
		if (!IsCommandReady(cmdKey)) return;
		var m = new Message();
		m.Add("cmd_id", cmdKey);
		m.Add("user_id", UserID);
		m.Add("auth_key", AuthKey);
		m.Add("inapp_builder_id", builderID);
		StartCoroutine(Request(m, (res) => BuildersCB(res)));
		SetCommandFlag(cmdKey, true);
	}

	public void BuyBuilder(string signed_data, string receipt, string purchaseToken = "")
	{
		// For Android
		purshaseCommand = "inapp_builder_android";
		// Real-payment builder purchase; it sends the receipt fields and inapp_builder_id 1.
		if (!IsCommandReady(purshaseCommand)) return;
		var m = new Message();
		m.Add("cmd_id", purshaseCommand);
		m.Add("auth_key", AuthKey);
		m.Add("user_id", UserID.ToString());
		GenerateInappMessage(ref m,signed_data,receipt, purchaseToken);
		m.Add("inapp_builder_id", 1);
		StartCoroutine(Request(m, (res) => BuildersCB(res)));
		SetCommandFlag(purshaseCommand, true);
	}

	private void BuildersCB(string m)
	{
		// Shared by donate and real purchases, so it clears the donate, android and bazaar flags.
		SetCommandFlag("inapp_builder_donate", false);
		SetCommandFlag("inapp_builder_android", false);
		SetCommandFlag("inapp_builder_bazaar", false);
		if (!CheckError(m))
		{
			var sn = JSONNode.Parse(m);
			OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
			OnlineBuffer.Instance.builderController.Parse(sn["inapp_builder"]);
			OnlineBuffer.Instance.InvokeUpdate();
		}
	}

	#endregion

	#region Chains

	public void BuyChainDonate()
	{
		string cmdKey = "inapp_chain_donate";
		// Buys the current chain chest by its server id.
		if (!IsCommandReady(cmdKey)) return;
		var m = new Message();
		m.Add("cmd_id", cmdKey);
		m.Add("user_id", UserID);
		m.Add("auth_key", AuthKey);
		m.Add("inapp_chain_id", OnlineBuffer.Instance.chainChestsController.curChainChest.serverID);
		StartCoroutine(Request(m, (res) => BuyChainCB(res)));
		SetCommandFlag(cmdKey, true);
	}

	private void BuyChainCB(string m)
	{
		SetCommandFlag("inapp_chain_donate", false);
		SetCommandFlag("inapp_chain_android", false);
		SetCommandFlag("inapp_chain_bazaar", false);
		if (!CheckError(m))
		{
			var sn = JSONNode.Parse(m);
			OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
			// When IsNull() returns true for inapp_chain, the node is passed to Parse as is and
			// the daily offer button is hidden. Otherwise the last array entry is parsed.
			if(sn["inapp_chain"].IsNull())
			{
				OnlineBuffer.Instance.chainChestsController.Parse(sn["inapp_chain"]);
				MainPanel.Instance.dailyOfferBtn.SetActive(false);
				MainPanel.Instance.buttonsActiveAlign.UpdatePos();
			}
			else
			{
				OnlineBuffer.Instance.chainChestsController.Parse(sn["inapp_chain"][sn["inapp_chain"].Count - 1]);
			}
			ChainChestsController.OnChainUpdate.InvokeSafe();
			OnlineBuffer.Instance.InvokeUpdate();
		}
	}

	private void BuyChainReal(string signed_data, string receipt, string purchaseToken = "")
	{
		// For Android
		purshaseCommand = "inapp_chain_android";
		// Real-payment chain purchase; it sends the receipt fields and the current chain's server
		// id.
		if (!IsCommandReady(purshaseCommand)) return;
		var m = new Message();
		m.Add("cmd_id", purshaseCommand);
		m.Add("auth_key", AuthKey);
		m.Add("user_id", UserID.ToString());
		GenerateInappMessage(ref m,signed_data,receipt, purchaseToken);
		m.Add("user_chain_id", OnlineBuffer.Instance.chainChestsController.curChainChest.serverID);
		StartCoroutine(Request(m, (res) => BuyChainCB(res)));
		SetCommandFlag(purshaseCommand, true);
	}

	#endregion

	#region Chests

	public void BuyDeailyChest(string signed_data = "", string receipt = "", string purchaseToken = "")
	{
		// An empty receipt means a promo chest. Promo chests send no receipt fields and claim the
		// promo chest's server id.
		bool isPromo = string.IsNullOrEmpty(receipt);
		// For Android
		if (!isPromo)
			purshaseCommand = "inapp_chest_android";
		else
			purshaseCommand = "inapp_chest_promo";
		if (!IsCommandReady(purshaseCommand)) return;
		var m = new Message();
		m.Add("cmd_id", purshaseCommand);
		m.Add("auth_key", AuthKey);
		m.Add("user_id", UserID.ToString());
		if (!isPromo)
		{
			GenerateInappMessage(ref m, signed_data, receipt, purchaseToken);
		}
		m.Add("user_chest_id", OnlineBuffer.Instance.chestsBonusController.GetChest(isPromo).serverID);
		StartCoroutine(Request(m, (res) => BuyDeailyChestCB(res)));
		SetCommandFlag(purshaseCommand, true);
	}

	private void BuyDeailyChestCB(string m)
	{
		// Clears every chest command flag, whichever purchase route replied.
		SetCommandFlag("inapp_chest_promo", false);
		SetCommandFlag("inapp_chest_android", false);
		SetCommandFlag("inapp_chest_bazaar", false);
		SetCommandFlag("inapp_chest_ios", false);
		if (!CheckError(m))
		{
			var sn = JSONNode.Parse(m);
			OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
			OnlineBuffer.Instance.chestsBonusController.Parse(sn["inapp_chests"]);
			// Units are parsed only when the reply's units_list is not null.
			if(!sn["units_list"].IsNull())
			{
				OnlineBuffer.Instance.ParseUserUnits(sn["units_list"]);
			}
			OnlineBuffer.Instance.InvokeUpdate();
		}
	}
	#endregion

	#region Hospital

	public void HospitalHeal(string units)
	{
		string cmdKey = "unit_hospital_restoredata";
		// Skips the request while a heal is pending. The units string is Base64-encoded by
		// EasyCrypt.
		if (!IsCommandReady(cmdKey)) return;
		var m = new Message();
		m.Add("cmd_id", cmdKey);
		m.Add("user_id", UserID);
		m.Add("auth_key", AuthKey);
		m.Add("units", EasyCrypt(units));
		StartCoroutine(Request(m, (res) => HospitalHealCB(res)));
		SetCommandFlag(cmdKey, true);
	}

	private void HospitalHealCB(string m)
	{
		SetCommandFlag("unit_hospital_restoredata", false);
		if (!CheckError(m))
		{
			var sn = JSONNode.Parse(m);
			OnlineBuffer.Instance.ParseUserModel(sn["user_model"]);
			OnlineBuffer.Instance.ParseUserUnits(sn["units"]);
			OnlineBuffer.Instance.hospitalController.Parse(sn["units_hospital"]);
			OnlineBuffer.Instance.InvokeUpdate();
		}
	}

	#endregion


	private void GenerateInappMessage(ref Message m,string signed_data="",string receipt="", string purchaseToken="")
	{
		// Adds the receipt and signed data to the message, each Base64-encoded through EasyCrypt.
		m.Add("receipt", EasyCrypt(receipt));
		m.Add("signed_data", EasyCrypt(signed_data));
	}
}
#endregion
