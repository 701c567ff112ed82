/*
 * Keeps the global, country and clan chat feeds and the clan request and invite entries, turning
 * server JSON into ChatMessage lists and UI rows. Server replies arrive through the Update*Message
 * methods, which skip timestamps already seen, sort each list newest first with MessageComparer,
 * and call UpdateChatUI. UpdateChatUI builds rows only for the tab in CurrentChat, using per-tab
 * counters to add just the new messages and to recycle the bottom row once MessagesCountLimit rows
 * exist. While isChatActive is true, RequestUpdate polls the server for the current tab every
 * RefreshRate seconds. The Switch* methods change CurrentChat, show the matching container and
 * request fresh data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ChatController : MonoBehaviour
{
    public static ChatController Instance;
    const int MAX_CLAN_NAME_SIMBOL = 25;

    [Header("ChatWindow")]
    public ChatWindow chatWindow;

    [Space]
    public Sprite ClanIcon;
    /// <summary>
    /// Indexed by the ChatType value minus one; the switch methods and clearCountryChat use General
    /// as index 0 and Locale as index 1.
    /// </summary>
    public Transform[] MessagesParent;
    public Transform RequestsParent;
    public GameObject MessagePrefab;
    public GameObject RequestMessagePrefab;
    public GameObject InviteMessagePrefab;
    public ChatType CurrentChat;

    [HideInInspector]
    public bool Initialized;
    private bool isActive;

    public InputField inputField;
    public Sprite SelfBodyMessageImage;
    public Sprite OtherBodyMessageImage;

    [Space]
    public Sprite[] FlagIcons = new Sprite[15];

    [Space]
    public float RefreshRate;
    private int CurrentResponseRequestsCount;
    private int lastResponseRequestsCount;
    /// <summary>
    /// Maximum number of message rows kept per tab; once reached, new messages reuse the bottom row
    /// instead of creating one.
    /// </summary>
    public int MessagesCountLimit;

    private int ActiveCahat;
    private int strLength;

    private List<ChatMessage> _generalChatList = new List<ChatMessage>();
    private List<ChatMessage> _clanChatList = new List<ChatMessage>();
    private List<ChatMessage> _countryChatList = new List<ChatMessage>();

    /// <summary>
    /// Keyed by server timestamp, used to skip messages already added. Two messages with the same
    /// timestamp keep only the first.
    /// </summary>
    private Dictionary<double, ChatMessage> generalChatHash = new Dictionary<double, ChatMessage>();
    private Dictionary<double, ChatMessage> clanChatHash = new Dictionary<double, ChatMessage>();
    private Dictionary<double, ChatMessage> countryChatHash = new Dictionary<double, ChatMessage>();
    MessageComparer ChatComparer = new MessageComparer();

    /// <summary>
    /// Timestamps of invites and requests the player has already handled; IsReaded checks against
    /// this list.
    /// </summary>
    List<double> AlreadyReaded = new List<double>();
    List<RequestContainer> RequestMessages = new List<RequestContainer>();

    /// <summary>
    /// The three per-tab arrays use index 0 for global, 1 for country and 2 for clan.
    /// lastResponseMsgCount is the list size at the previous UI update, CurrentResponseMsgCount is
    /// the size now, and TotalMsgFieldsCount is the number of rows created.
    /// </summary>
    int[] lastResponseMsgCount = new int[3];
    int[] CurrentResponseMsgCount = new int[3];
    int[] TotalMsgFieldsCount = new int[3];

    public bool isChatActive
    {
        get
        {
            return isActive;
        }
        // Turning the chat on starts polling with RequestUpdate, first after RefreshRate seconds
        // and then every RefreshRate seconds. Turning it off cancels every pending Invoke on this
        // behaviour.
        set
        {
            isActive = value;
            if (value)
            {
                InvokeRepeating("RequestUpdate", RefreshRate, RefreshRate);
            }
            else
            {
                CancelInvoke();
            }
        }
    }

    private void Awake()
    {
        // The first instance to wake stays as Instance; later ones do not replace it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        ServerController.OnClanProfileLoaded += OpenClanProfile;
    }

    /// <summary>
    /// Runs when the server reports a loaded clan profile. It reacts only while the chat is active,
    /// closing the chat before opening the clan profile window.
    /// </summary>
    private void OpenClanProfile()
    {
        if (isChatActive)
        {
            Interface.Instance.HideChat();

            chatWindow.OpenWindow();
            Interface.Instance.OpenClanProfileWindow();

            LogController.Log("Open Clan", LogController.LogType.Info);
        }
    }

    /// <summary>
    /// Polls only the tab currently shown. For the clan tab, a player with ClanID above zero also
    /// fetches join requests; a player without a clan fetches received invites.
    /// </summary>
    public void RequestUpdate()
    {
        LogController.Log("Chat Update", LogController.LogType.Info);
        if (CurrentChat == ChatType.General)
        {
            ServerController.Instance.GlobalChatGet();
        }
        else if (CurrentChat == ChatType.Locale)
        {
            ServerController.Instance.CountryChatGet();
        }
        else if (CurrentChat == ChatType.Clan)
        {
            ServerController.Instance.ClanChatGet();
            if (ClanController.Instance.ClanID > 0)
            {
                ServerController.Instance.GetClanRequests();
            }
            else
            {
                ServerController.Instance.GetClanInvites();
            }

        }
    }

    #region Get info by index
    /// <summary>
    /// IDs are one-based: ID 1 returns FlagIcons[0]. With 15 icons, ID 15 returns FlagIcons[14],
    /// while 0 or 16 returns null.
    /// </summary>
    public Sprite GetLanguageFlag(int ID)
    {
        if (ID >= 1 && ID <= FlagIcons.Length)
        {
            int index = ID - 1;
            return FlagIcons[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Identifies a message by its timestamp alone, with a linear search through AlreadyReaded.
    /// </summary>
    public bool IsReaded(ChatMessage m)
    {
        if (AlreadyReaded.Contains(m.sendTime))
        {
            return true;
        }
        return false;
    }

    public int GetGlobalCount()
    {
        return _generalChatList.Count;
    }

    public int GetClanCount()
    {
        return _clanChatList.Count;
    }

    public int GetCountryCount()
    {
        return _countryChatList.Count;
    }

    public ChatMessage GetGlobalMessageAtIndex(int index)
    {
        if (index >= 0 && index < _generalChatList.Count)
        {
            return _generalChatList[index];
        }
        return null;
    }

    public ChatMessage GetClanMessageAtIndex(int index)
    {
        if (index >= 0 && index < _clanChatList.Count)
        {
            return _clanChatList[index];
        }
        return null;
    }

    public ChatMessage GetCountryMessageAtIndex(int index)
    {
        if (index >= 0 && index < _countryChatList.Count)
        {
            return _countryChatList[index];
        }
        return null;
    }
    #endregion

    #region Update chat
    /// <summary>
    /// Unlike the global and country versions, this does not shorten long clan names and reads the
    /// clan fields without checking each one for null.
    /// </summary>
    public void UpdateClanMessage(JSONNode messages)
    {
        int Count = messages.Count;
        for (int i = 0; i < Count; i++)
        {
            JSONNode msg = messages[i];
            double sendTime = msg["timestamp"].AsDouble;
            if (!clanChatHash.ContainsKey(sendTime))
            {
                ChatMessage m = new ChatMessage();
                m.sendTime = sendTime;

                JSONNode clan = msg["clan_model"];
                JSONNode player = msg["user_model"];

                // Clan fields are read only when the clan node compares non-null, so ClanName and
                // clanID otherwise keep their defaults.
                if (clan != null)
                {
                    m.ClanName = TextController.ApplyRTL(clan["name"]);
                    m.clanID = clan["id"].AsInt;
                    m.ClanRank = clan["role"].AsInt;
                }

                m.leadgueID = player["league_id"].AsInt;
                m.userName = player["name"];
                m.userID = player["id"].AsInt;
                m.message = msg["message"];

                _clanChatList.Add(m);
                clanChatHash.Add(sendTime, m);
            }
        }
        // Sorting before UpdateChatUI matters: the UI update takes the newest messages from the
        // front of the list.
        _clanChatList.Sort(ChatComparer);
        UpdateChatUI();
    }

    public void UpdateGlobalMessage(JSONNode messages)
    {
        int Count = messages.Count;
        for (int i = 0; i < Count; i++)
        {
            JSONNode msg = messages[i];
            double sendTime = msg["timestamp"].AsDouble;
            if (!generalChatHash.ContainsKey(sendTime))
            {
                JSONNode player = msg["user_model"];
                JSONNode clan = msg["clan_model"];
                JSONNode listOfMembers = clan["members"];

                ChatMessage m = new ChatMessage();

                m.leadgueID = player["league_id"].AsInt;
                m.userName = player["name"];
                m.userID = player["id"].AsInt;
                m.sendTime = sendTime;
                if (clan != null)
                {
                    if (clan["name"] != null)
                    {
                        m.ClanName = TextController.ApplyRTL(clan["name"]);
                        // Names over 25 characters keep their first 15 and gain "...". For
                        // example, a 30-character name becomes 15 characters plus "...", 18 in
                        // all.
                        if (m.ClanName.Length > MAX_CLAN_NAME_SIMBOL)
                        {
                            m.ClanName = m.ClanName.Remove(MAX_CLAN_NAME_SIMBOL - 10) + "...";
                        }
                    }
                    if (clan["id"] != null)
                    {
                        m.clanID = clan["id"].AsInt;
                    }
                    if (clan["role"] != null)
                    {
                        m.ClanRank = clan["role"].AsInt;
                    }
                }

                m.message = msg["message"];
                _generalChatList.Add(m);
                generalChatHash.Add(sendTime, m);
            }
        }
        _generalChatList.Sort(ChatComparer);
        UpdateChatUI();
    }

    /// <summary>
    /// Builds a type 1 row, which GetMessagePrefab places under RequestsParent. The cast needs the
    /// request prefab's MessageContainer component to be a RequestContainer.
    /// </summary>
    public void CreateRequestField(ClanRequest req)
    {
        ChatMessage m = new ChatMessage();
        m.message = req.message;
        m.userID = req.userID;
        m.sendTime = req.sendTime;
        m.type = 1;
        RequestContainer requestField = (RequestContainer)CreateMsgField(m);
        requestField.Ini(req);
        RequestMessages.Add(requestField);
    }

    /// <summary>
    /// Builds a type 2 invite row. The clan's name goes into userName, so the row's name label
    /// shows the inviting clan.
    /// </summary>
    public void CreateInviteField(ClanInvite inv)
    {
        ChatMessage m = new ChatMessage();
        m.message = inv.message;
        m.sendTime = inv.sendTime;
        m.type = 2;
        m.userName = inv.ClanName;
        InviteContainer inviteField = (InviteContainer)CreateMsgField(m);
        inviteField.Ini(inv);
    }
    #endregion

    #region Create message field
    /// <summary>
    /// Type 0, and any unknown type, gives a normal message row under the current tab's parent.
    /// Types 1 and 2 both go under RequestsParent.
    /// </summary>
    public GameObject GetMessagePrefab(int type, out Transform Parent)
    {
        GameObject Prefab = null;
        if (type == 0)
        {
            Prefab = MessagePrefab;
            Parent = MessagesParent[(int)CurrentChat - 1];
        }
        else if (type == 1) // request type
        {
            Prefab = RequestMessagePrefab;
            Parent = RequestsParent;
        }
        else if (type == 2) // invite type
        {
            Prefab = InviteMessagePrefab;
            Parent = RequestsParent;
        }
        else
        {
            Prefab = MessagePrefab;
            Parent = MessagesParent[(int)CurrentChat - 1];
        }
        return Prefab;
    }

    public MessageContainer CreateMsgField(ChatMessage message)
    {
        GameObject Prefab = null;
        Transform Parent = null;
        Prefab = GetMessagePrefab(message.type, out Parent);

        // Instantiated at the origin; SetParent then keeps that world placement, and the scale is
        // forced back to one so the parent's scale does not shrink or stretch the row.
        GameObject created = Instantiate(Prefab, Vector3.zero, Quaternion.identity) as GameObject;

        MessageContainer container = created.GetComponent<MessageContainer>();

        created.transform.SetParent(Parent);
        created.transform.localScale = Vector3.one;
        // Every new row goes to the top of its parent, so the last row created is shown first.
        created.transform.SetSiblingIndex(0);

        container.Ini(message);

        return container;
    }

    // Смена чатика с сервера меняет гуи на определенной вкладке
    public void UpdateChatUI()
    {
        if (!Initialized)
        {
            Initialized = true;
        }

        if (CurrentChat == ChatType.General)
        {
            UpdateGereralChat();
        }
        else if (CurrentChat == ChatType.Locale)
        {
            UpdateLocalChat();
        }
        else if (CurrentChat == ChatType.Clan)
        {
            UpdateClanChat();
        }
    }

    /// <summary>
    /// First fill: creates rows for the newest MessagesCountLimit messages, oldest of them first,
    /// so the newest ends at the top. For example, with 5 messages and a limit of 3, it creates
    /// rows for list[2], list[1] and list[0], and list[0] ends on top. Later calls handle only the
    /// count growth.
    /// </summary>
    public void UpdateGereralChat()
    {
        CurrentResponseMsgCount[0] = _generalChatList.Count;

        if (TotalMsgFieldsCount[0] == 0)    // Первая инициализация сообщений
        {
            for (int i = Mathf.Min(_generalChatList.Count, MessagesCountLimit); i > 0; i--)
            {
                if (TotalMsgFieldsCount[0] <= MessagesCountLimit)
                {
                    ChatMessage m = _generalChatList[i - 1];
                    CreateMsgField(m);
                    TotalMsgFieldsCount[0] += 1;
                }
            }
            lastResponseMsgCount[0] = CurrentResponseMsgCount[0];
        }
        else
        {
            // The first diff entries of the list are the newest after the descending sort. They
            // are added from oldest to newest so the newest ends at the top. For example, with a
            // limit of 50 and 50 rows already, 2 new messages recycle the bottom row twice.
            int diff = CurrentResponseMsgCount[0] - lastResponseMsgCount[0];
            if (diff > 0)
            {
                for (int i = diff; i > 0; i--)
                {
                    if (TotalMsgFieldsCount[0] < MessagesCountLimit)
                    {
                        CreateMsgField(_generalChatList[i - 1]);
                        TotalMsgFieldsCount[0] += 1;
                    }
                    else
                    {
                        ReplaceMsgField(_generalChatList[i - 1]);
                    }
                }
                lastResponseMsgCount[0] = CurrentResponseMsgCount[0];
            }
        }

    }

    /// <summary>
    /// Same algorithm as UpdateGereralChat, using the country list and counter slot 1.
    /// </summary>
    public void UpdateLocalChat()
    {
        CurrentResponseMsgCount[1] = _countryChatList.Count;

        if (TotalMsgFieldsCount[1] == 0)    // Первая инициализация сообщений
        {
            for (int i = Mathf.Min(_countryChatList.Count, MessagesCountLimit); i > 0; i--)
            {
                if (TotalMsgFieldsCount[1] <= MessagesCountLimit)
                {
                    ChatMessage m = _countryChatList[i - 1];
                    CreateMsgField(m);
                    TotalMsgFieldsCount[1] += 1;
                }
            }
            lastResponseMsgCount[1] = CurrentResponseMsgCount[1];
        }
        else
        {
            int diff = CurrentResponseMsgCount[1] - lastResponseMsgCount[1];
            if (diff > 0)
            {
                for (int i = diff; i > 0; i--)
                {
                    if (TotalMsgFieldsCount[1] < MessagesCountLimit)
                    {
                        CreateMsgField(_countryChatList[i - 1]);
                        TotalMsgFieldsCount[1] += 1;
                    }
                    else
                    {
                        ReplaceMsgField(_countryChatList[i - 1]);
                    }
                }
                lastResponseMsgCount[1] = CurrentResponseMsgCount[1];
            }
        }

    }

    /// <summary>
    /// Same algorithm as UpdateGereralChat, using the clan list and counter slot 2.
    /// </summary>
    public void UpdateClanChat()
    {
        CurrentResponseMsgCount[2] = _clanChatList.Count;
        if (TotalMsgFieldsCount[2] == 0)    // Первая инициализация сообщений
        {
            for (int i = Mathf.Min(_clanChatList.Count, MessagesCountLimit); i > 0; i--)
            {
                if (TotalMsgFieldsCount[2] <= MessagesCountLimit)
                {
                    ChatMessage m = _clanChatList[i - 1];
                    CreateMsgField(m);
                    TotalMsgFieldsCount[2] += 1;
                }
            }
            lastResponseMsgCount[2] = CurrentResponseMsgCount[2];
        }
        else
        {
            int diff = CurrentResponseMsgCount[2] - lastResponseMsgCount[2];
            if (diff > 0)
            {
                for (int i = diff; i > 0; i--)
                {
                    if (TotalMsgFieldsCount[2] < MessagesCountLimit)
                    {
                        CreateMsgField(_clanChatList[i - 1]);
                        TotalMsgFieldsCount[2] += 1;
                    }
                    else
                    {
                        ReplaceMsgField(_clanChatList[i - 1]);
                    }
                }
                lastResponseMsgCount[2] = CurrentResponseMsgCount[2];
            }
        }

    }

    /// <summary>
    /// Recycles the bottom row at child index MessagesCountLimit - 1, moves it to the top and fills
    /// it with the new message. The current parent must already hold at least MessagesCountLimit
    /// children.
    /// </summary>
    public void ReplaceMsgField(ChatMessage message)
    {
        LogController.Log("Replacing", LogController.LogType.Info);
        GameObject Preload = MessagesParent[(int)CurrentChat - 1].GetChild(MessagesCountLimit - 1).gameObject;
        MessageContainer Container = Preload.GetComponent<MessageContainer>();
        Preload.transform.SetSiblingIndex(0);
        Container.Ini(message);
    }

    /// <summary>
    /// Formats the server timestamp as 24-hour hours and minutes, for example 14:05.
    /// </summary>
    public string GetMessageTime(double ServerTimeStamp)
    {
        string x = null;
        x = ServerController.toDateTime(ServerTimeStamp).ToString("HH:mm");
        return x;
    }
    #endregion

    /// <summary>
    /// An empty string does nothing. Whitespace-only input only clears the field. Otherwise the
    /// untrimmed text goes to the endpoint for CurrentChat. In both non-empty cases the properties
    /// popup is closed.
    /// </summary>
    public void SendChatMessage(string Message)
    {
        if (Message.Length > 0)
        {
            string FilteredMessage = Message.Trim();
            if (FilteredMessage.Length > 0)
            {
                if (CurrentChat == ChatType.General)
                {
                    LogController.Log("Sending message to Global : " + Message, LogController.LogType.Info);
                    ServerController.Instance.GlobalChatSend(Message);
                }
                else if (CurrentChat == ChatType.Locale)
                {
                    LogController.Log("Sending message to Local : " + Message, LogController.LogType.Info);
                    ServerController.Instance.CountryChatSend(Message);
                }
                else if (CurrentChat == ChatType.Clan)
                {
                    LogController.Log("Sending message to Clan : " + Message, LogController.LogType.Info);
                    ServerController.Instance.ClanChatSend(Message);
                }
            }
            else
            {
                ResetInput();
            }
            chatWindow.DisablePropertyObj();
        }
    }

    public void ResetInput()
    {
        inputField.text = string.Empty;
    }

    public void SetChatType(int type)
    {
        ActiveCahat = type;
    }

    #region  Other
    public void UpdateCountryMessage(JSONNode messages)
    {
        int Count = messages.Count;
        for (int i = 0; i < Count; i++)
        {
            JSONNode msg = messages[i];
            double sendTime = msg["timestamp"].AsDouble;

            // Same parsing and 25-character clan-name shortening as UpdateGlobalMessage, but for
            // the country list.
            if (!countryChatHash.ContainsKey(sendTime))
            {
                JSONNode player = msg["user_model"];
                JSONNode clan = msg["clan_model"];
                JSONNode listOfMembers = clan["members"];

                ChatMessage m = new ChatMessage();

                m.leadgueID = player["league_id"].AsInt;
                m.userName = player["name"];
                m.userID = player["id"].AsInt;
                m.sendTime = sendTime;
                if (clan != null)
                {
                    if (clan["name"] != null)
                    {
                        m.ClanName = TextController.ApplyRTL(clan["name"]);
                        if (m.ClanName.Length > MAX_CLAN_NAME_SIMBOL)
                        {
                            m.ClanName = m.ClanName.Remove(MAX_CLAN_NAME_SIMBOL - 10) + "...";
                        }
                    }
                    if (clan["id"] != null)
                    {
                        m.clanID = clan["id"].AsInt;
                    }
                    if (clan["role"] != null)
                    {
                        m.ClanRank = clan["role"].AsInt;
                    }
                }

                m.message = msg["message"];
                _countryChatList.Add(m);
                countryChatHash.Add(sendTime, m);
            }
        }
        _countryChatList.Sort(ChatComparer);
        UpdateChatUI();
    }

    /// <summary>
    /// Hides the shared action panel and puts it back under the ChatAdditionalSystem object. It
    /// then marks the timestamp as handled and removes the message from the clan list, matching by
    /// reference. The timestamp stays in clanChatHash, so the same entry is not added again by
    /// UpdateClanMessage.
    /// </summary>
    public void RemoveInvite(ChatMessage message)
    {
        int index__clanChatList = _clanChatList.IndexOf(message);

        ChatAdditionalSystem.Instance.panel.gameObject.SetActive(false);
        ChatAdditionalSystem.Instance.panel.transform.parent = ChatAdditionalSystem.Instance.transform;
        AlreadyReaded.Add(message.sendTime);
        if (index__clanChatList >= 0)
        {
            _clanChatList.RemoveAt(index__clanChatList);
        }
    }

    /// <summary>
    /// Same steps as RemoveInvite.
    /// </summary>
    public void RemoveRequest(ChatMessage message)
    {
        int index__clanChatList = _clanChatList.IndexOf(message);

        ChatAdditionalSystem.Instance.panel.gameObject.SetActive(false);
        ChatAdditionalSystem.Instance.panel.transform.parent = ChatAdditionalSystem.Instance.transform;
        AlreadyReaded.Add(message.sendTime);
        if (index__clanChatList >= 0)
        {
            _clanChatList.RemoveAt(index__clanChatList);
        }
    }

    public void openSupport()
    {

    }

    public void MessageInputChange(string Value)
    {
        inputField.text = Value;
    }

    /// <summary>
    /// Empties the country list, its timestamp hash and every country row, looping backwards over
    /// the children. Zeroing slot 1 of the counters makes the next UpdateLocalChat take the
    /// first-fill branch once the server update returns.
    /// </summary>
    public void clearCountryChat()
    {
        _countryChatList.Clear();
        countryChatHash.Clear();

        Transform countryParent = MessagesParent[(int)ChatType.Locale - 1];
        for (int i = countryParent.childCount - 1; i >= 0; i--)
        {
            Destroy(countryParent.GetChild(i).gameObject);
        }
        TotalMsgFieldsCount[1] = 0;
        lastResponseMsgCount[1] = 0;
        CurrentResponseMsgCount[1] = 0;

        ServerController.Instance.UpdateChat();
    }
    #endregion

    /// <summary>
    /// CurrentChat must be set before the server reply arrives, because UpdateChatUI and
    /// GetMessagePrefab route rows by it.
    /// </summary>
    public void SwitchToCountryChat()
    {
        Instance.ResetInput();

        CurrentChat = ChatType.Locale;
        MessagesParent[0].parent.gameObject.SetActive(false);
        MessagesParent[1].parent.gameObject.SetActive(true);
        RequestsParent.parent.gameObject.SetActive(false);

        ServerController.Instance.CountryChatGet();

        chatWindow.UpdateChatWindow();
    }

    public void SwitchToGlobalChat()
    {
        Instance.ResetInput();

        CurrentChat = ChatType.General;
        MessagesParent[0].parent.gameObject.SetActive(true);
        MessagesParent[1].parent.gameObject.SetActive(false);
        RequestsParent.parent.gameObject.SetActive(false);

        ServerController.Instance.GlobalChatGet();

        chatWindow.UpdateChatWindow();
    }

    /// <summary>
    /// Join requests or invites are requested before switching, using the same ClanID rule as
    /// RequestUpdate. The clan tab shows the requests container rather than a MessagesParent
    /// container.
    /// </summary>
    public void SwitchToClanChat()
    {
        if (ClanController.Instance.ClanID > 0)
        {
            ServerController.Instance.GetClanRequests();
        }
        else
        {
            ServerController.Instance.GetClanInvites();
        }

        Instance.ResetInput();

        CurrentChat = ChatType.Clan;
        MessagesParent[0].parent.gameObject.SetActive(false);
        MessagesParent[1].parent.gameObject.SetActive(false);
        RequestsParent.parent.gameObject.SetActive(true);

        ServerController.Instance.ClanChatGet();

        chatWindow.UpdateChatWindow();
    }

    public void ShowChatPlayerProperties(MessageContainer message)
    {
        chatWindow.PlayerPropertiesObj.SetViewProperties(message);
    }
}
/// <summary>
/// Parameters are swapped relative to the usual order, so Sort places newer sendTime first. For
/// example, times 10, 30 and 20 sort to 30, 20, 10.
/// </summary>
public class MessageComparer : IComparer<ChatMessage>
{
    public int Compare(ChatMessage m2, ChatMessage m1)
    {
        if (m1.sendTime > m2.sendTime)
        {
            return 1;
        }
        if (m1.sendTime < m2.sendTime)
        {
            return -1;
        }
        return 0;
    }
}


/// <summary>
/// type selects the row layout: 0 is a normal message, 1 a join request, 2 a clan invite. sendTime
/// is also the message's identity in the hashes and in AlreadyReaded.
/// </summary>
public class ChatMessage
{
    public int type;
    public int userID;
    public int clanID;
    public int ClanRank;
    public string ClanName;
    public string userName;
    public string message;
    public double sendTime;
    public int Glory;
    public int Level;
    public int leadgueID = 1;
}
