/*
 * Settings window for sound and music volume, language, notifications and account info. Volume
 * changes are written to MainController, PlayerPrefs and SoundManager together. Language choice is
 * two-step: SelectLanguage records a code and Apply commits it. Labels refresh on enable and on
 * every language change.
 */
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp;

public class SettingWindow : MonoBehaviour
{

    /// <summary>
    /// Static copy of the active language code, shared outside the window; it starts at 1.
    /// </summary>
    public static int LanguageCode = 1;

    /// <summary>
    /// Set in Awake, so the last window to wake is the one referenced.
    /// </summary>
    public static SettingWindow Instance;

    public Text UserIDLabel;
    public Text ServiceIDLabel;
    public Text LanguageLabel;
    public Slider SoundSlider;
    public Slider MusicSlider;
    /// <summary>
    /// Levels saved when muting, so the toggle can restore them.
    /// </summary>
    private float prevSoundValue;
    private float prevMusicValue;

    public int SelectedLang;
    public GameObject LanguagePanel;
    public GameObject GlowRect;
    public Text LanguageTxt;

    public Image NotificationIcon;
    public Sprite DisabledNotify;
    public Sprite EnabledNotify;
    /// <summary>
    /// Mirrors the "Notification" PlayerPrefs key: 0 off, 1 on.
    /// </summary>
    private int NotificationStatus = 0;
    [Space(10)]
    public Text GameVersion;
    public Text currYearText;

    [SerializeField, Space(10)]
    private GameObject[] socialButtons;
    [SerializeField]
    private TranslateThis[] translate;
    [SerializeField]
    SoundData soundData;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        ServerController.OnLanguageChange += UpdateWindow;
        ServerController.OnLanguageChange += TranslateLables;

        // Applies SelectedLang, as set in the inspector, using the display name of
        // MainController.CurrentLanguage.
        var curLang = Storage.Instance.GetLanguage(MainController.CurrentLanguage);
        SetLanguage(SelectedLang, curLang.Name);
        ChatController.Instance.clearCountryChat();
    }

    void OnEnable()
    {
        UISound.PlaySoundData(soundData);
        UpdateWindow();
    }

    private void TranslateLables()
    {
        for (int i = 0; i < translate.Length; i++)
        {
            translate[i].Translate();
        }
    }

    private void UpdateWindow()
    {
        UserIDLabel.text = ServerController.UserID.ToString();
        ServiceIDLabel.text = ServerController.Instance.GetServiceID();
        // Builds "v " plus the application version.
        GameVersion.text = MutableString.Start.Add("v ").Add(Application.version).ToString();
        currYearText.text = MutableString.Start.Add(System.DateTime.Now.Year).Add(" ").Add(TextController.Instance.getText("Label_Year")).ToString();
        // Code 0 means no language is set, so the label and codes are left unchanged.
        if (MainController.CurrentLanguage != 0)
        {
            var lang = Storage.Instance.GetLanguage(MainController.CurrentLanguage);
            string newLang = lang.Name;
            LanguageCode = MainController.CurrentLanguage;
            LanguageLabel.text = newLang;
            SelectedLang = MainController.CurrentLanguage;
        }

        SoundSlider.value = SoundManager.SoundVolume;
        MusicSlider.value = SoundManager.MusicVolume;

        LanguageTxt.text = TextController.Instance.getText("Label_Lang");
    }

    /// <summary>
    /// Mute toggle. At 0.7, a press stores 0.7 and sets 0; the next press restores 0.7. If the
    /// volume is 0 before any mute, it restores to 0.
    /// </summary>
    public void SwitchVolume()
    {
        if (MainController.SoundVolume > 0)
        {
            prevSoundValue = MainController.SoundVolume;
            SetVolume(0);
            SoundSlider.value = 0;
        }
        else
        {
            SetVolume(prevSoundValue);
            SoundSlider.value = prevSoundValue;
        }
    }

    /// <summary>
    /// Writes MainController, the "SoundVolume" PlayerPrefs key and SoundManager, so memory, saved
    /// settings and playback agree.
    /// </summary>
    public void SetVolume(float value)
    {
        MainController.SoundVolume = value;
        PlayerPrefs.SetFloat("SoundVolume", value);
        SoundManager.SoundVolume = value;
    }

    /// <summary>
    /// Same toggle pattern as SwitchVolume, applied to music.
    /// </summary>
    public void SwitchMusic()
    {
        if (MainController.MusicVolume > 0)
        {
            prevMusicValue = MainController.MusicVolume;
            SetMusic(0);
            MusicSlider.value = 0;
        }
        else
        {
            SetMusic(prevMusicValue);
            MusicSlider.value = prevMusicValue;
        }
    }

    public void SetMusic(float value)
    {
        MainController.MusicVolume = value;
        PlayerPrefs.SetFloat("MusicVolume", value);
        SoundManager.MusicVolume = value;

    }

    /// <summary>
    /// Updates the label and static code, then hands the code to MainController.
    /// </summary>
    public void SetLanguage(int code, string title)
    {
        LogController.Log(code + ";" + title);
        LanguageLabel.text = title;
        LanguageCode = code;
        MainController.Instance.SetLanguage(code);

    }


    public void PressLanguage()
    {
        LogController.Log("Press Language");
        LanguagePanel.SetActive(true);
    }

    public void PressNotification()
    {
        // A missing key reads as 0, so the first press enables notifications.
        NotificationStatus = PlayerPrefs.GetInt("Notification");
        if (NotificationStatus == 0)
        {
            PlayerPrefs.SetInt("Notification", 1);
            NotificationIcon.sprite = EnabledNotify;
            NotificationIcon.SetNativeSize();

        }
        else
        {
            PlayerPrefs.SetInt("Notification", 0);
            NotificationIcon.sprite = DisabledNotify;
            NotificationIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// Only records the choice; nothing changes until Apply.
    /// </summary>
    public void SelectLanguage(int code)
    {
        SelectedLang = code;
    }

    public void Apply()
    {
        LanguagePanel.SetActive(false);
        // With 0 nothing was picked, so the panel closes without changes.
        if (SelectedLang != 0)
        {
            var lang = Storage.Instance.GetLanguage(SelectedLang);
            string newLang = lang.Name;
            SetLanguage(SelectedLang, newLang);
            // Country chat is cleared after a language change.
            ChatController.Instance.clearCountryChat();
        }
    }

    public void CloseLangPanel()
    {
        LanguagePanel.SetActive(false);
    }

    public void Close()
    {
        Interface.Instance.CloseSettingWindow();
    }

    public void ToTelegram()
    {
        Application.OpenURL("https://t.me/example_channel/");
    }
}
