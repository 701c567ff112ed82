/*
 * Slide-in chat panel. OpenWindow toggles it with a half-second anchored-position tween, and
 * AnimEnd completes the toggle by initializing the chat once and hiding the window object after a
 * close. UpdateChatWindow highlights the tab for ChatController's current chat and scrolls that
 * chat to the top. EnterLine sends typed text for the chat chosen in the static CurrentChat, which
 * the Enable methods set. isPlaying blocks new toggles while a tween runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatWindow : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the instance that awoke most recently is the one stored.
	/// </summary>
	public static ChatWindow Instance;

	public Sprite ActiveChatSprite;
	public Sprite RegularChatSprite;
	public Material DisabledChatButtonMaterial;
	public Material RegularChatButtonMaterial;
	public Button generalChatButton, generalChatDisableButton;
	public Button clanChatButton,clanChatDisableButton;
	public Button countryChatButton, countryChatDisableButton;
	public ScrollRect[] ChatScroll;
	public InputField inputText;
	/// <summary>
	/// This is the chat EnterLine sends to. It is separate from
	/// ChatController.Instance.CurrentChat, which drives the tab highlight, the scroll reset and
	/// Initialize.
	/// </summary>
	public static ChatType CurrentChat;
	public Image LanguageFlag;
	public Image SupportIcon;
	public Sprite FacebookIcon;
	public Sprite VKIcon;
	public GameObject WindowObject;
	private bool Initialized;
	public bool isPlaying;
	/// <summary>
	/// Open state: true while the panel is open or opening, flipped in OpenWindow before the tween
	/// starts.
	/// </summary>
	private bool WindowIsActive = false;
	public Text ChatButtonLabel;

	string inputMessage = string.Empty;

	public ChatProfileProperties PlayerPropertiesObj;

	void Start()
	{		
		
	}

    private void Awake()
    {
		Instance = this;
    }

    public void UpdateChatWindow()
	{
		if (ChatController.Instance.CurrentChat == ChatType.General)
		{
			generalChatButton.image.sprite = ActiveChatSprite;
			countryChatButton.image.sprite = RegularChatSprite;
			clanChatButton.image.sprite = RegularChatSprite;;
		}
		else if (ChatController.Instance.CurrentChat == ChatType.Locale)
		{
			generalChatButton.image.sprite = RegularChatSprite;
			countryChatButton.image.sprite = ActiveChatSprite;;
			clanChatButton.image.sprite = RegularChatSprite;;
		}
		else if (ChatController.Instance.CurrentChat == ChatType.Clan)
		{
			generalChatButton.image.sprite = RegularChatSprite;
			countryChatButton.image.sprite = RegularChatSprite;;
			clanChatButton.image.sprite = ActiveChatSprite;;
		}

		// ChatScroll is indexed by the enum value minus one, so its order must follow ChatType's
		// numbering; a value of 1 selects ChatScroll[0]. A verticalNormalizedPosition of 1 is the
		// top.
		ChatScroll[(int)ChatController.Instance.CurrentChat - 1].verticalNormalizedPosition = 1;
		
		DisablePropertyObj();
	}

	void Initialize()
	{
		LogController.Log("Ini",LogController.LogType.Info);
		// Switches ChatController to the chat it already has selected; any other value does
		// nothing.
		switch (ChatController.Instance.CurrentChat)
		{
			case ChatType.General:
				ChatController.Instance.SwitchToGlobalChat();
				break;
			case ChatType.Locale:
				ChatController.Instance.SwitchToCountryChat();
				break;
			case ChatType.Clan:
				ChatController.Instance.SwitchToClanChat();
				break;
		}

	}

	public void EnableGeneralChat()
	{
		CurrentChat = ChatType.General;
		
	}

	public void EnableCountryChat()
	{
		CurrentChat = ChatType.Locale;
		
	}

	public void EnableClanChat()
	{
		CurrentChat = ChatType.Clan;
	}

	public void ChangeLine(string text)
	{
		inputMessage = text;
	}



    public void EnterLine(string text)
	{
		inputMessage = text;
		// Empty text sends nothing and leaves the input field unchanged.
		if (inputMessage != string.Empty)
		{

			if (CurrentChat == ChatType.General)
			{
				ServerController.Instance.GlobalChatSend(inputMessage);
			}
			else if (CurrentChat == ChatType.Locale)
			{
				ServerController.Instance.CountryChatSend(inputMessage);
			}
			else if (CurrentChat == ChatType.Clan)
			{
			}

			// clear the input line
			inputText.text = string.Empty;
		}
	}

	public void CloseChat()
	{
		// Forcing the open flag makes OpenWindow take its closing path, so CloseChat closes rather
		// than toggles. The close sound still plays even if a tween is running and the toggle is
		// skipped.
		WindowIsActive = true;
		OpenWindow();
	}

	public void OpenWindow()
	{
		AdditionalTutor.Instance.Get.UpdateTutorial();
		// The sound is chosen before the flag flips: the open sound plays when the panel is
		// currently closed.
		SoundStorageMain.PlaySoundAction(WindowIsActive ? SoundStorageMain.StorageSound.CONTENT_WINDOW_CLOSE : SoundStorageMain.StorageSound.CONTENT_WINDOW_OPEN );
		
		if(CapitalMap.Instance != null)
			CapitalMap.Instance.CloseBuildingButtons();
		// While a tween runs, the call only updates the tutorial, sound and building buttons; the
		// toggle itself is skipped.
		if (!isPlaying)
		{
			isPlaying = true;

			// The target x is -630 when opening and 0 when closing; the current y is kept.
			var xdist = 0f;
		
			if (!WindowIsActive)
			{
				// The button label is cleared on open and set back in AnimEnd after a close.
				ChatButtonLabel.text = "";
				ChatController.Instance.isChatActive = true;
				WindowObject.SetActive(true);
				xdist = -630;
			}
			else
			{
				ChatController.Instance.isChatActive = false;
				xdist = 0;
			}

			// Flipped before the branches below, so they and AnimEnd see the new state.
			WindowIsActive = !WindowIsActive;

			var grpProperty = new AnchoredPositionTweenProperty(new Vector2(xdist,GetComponent<RectTransform>().anchoredPosition.y));
			var tweenConfig = new GoTweenConfig();
			tweenConfig.addTweenProperty(grpProperty);
            
			var tween = new GoTween(transform, 0.5f, tweenConfig);

			Go.addTween(tween);
			// AnimEnd runs when the tween completes and clears isPlaying, which allows the next
			// toggle.
			tween.setOnCompleteHandler(AnimEnd);
			
			if (WindowIsActive)
			{
				Interface.Instance.ShowChat();
				UpdateChatWindow();
			}
			else
			{
				Interface.Instance.HideChat();
			}
		}
	}

	public void AnimEnd(AbstractGoTween tween)
	{
		// The first completed animation triggers a switch to ChatController's current chat; later
		// ones skip it while Initialized is true.
		if (!ChatController.Instance.Initialized)
		{
			Initialize();
		}

		isPlaying = false;

		// The window object is hidden only after the closing slide finishes, so the panel stays
		// visible while it moves out.
		if (!WindowIsActive)
		{		
			ChatButtonLabel.text = "CHAT";
			WindowObject.SetActive(false);
		}
	}

	public void DisablePropertyObj()
	{
		// Hides the player profile popup if it is showing; called on every chat refresh.
		if (PlayerPropertiesObj.gameObject.activeInHierarchy)
			PlayerPropertiesObj.gameObject.SetActive(false);


	}
}
