using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading screen: starts the game (connects once the scene is up), shows the stages and steps that
/// ServerController reports, and hides the loading panel when the login is done.
/// </summary>
public class LoaderController : MonoBehaviour
{
    public enum LoadStages
    {
        CONNECT_SUCCESS,
        READ_SATIC,
        LOGIN_TO_ACCOUNT,
        GAME_DATA_LOADED
    }

    public static LoaderController Instance;

    /// <summary>Step of the startup chain, set by ServerController (1 = connecting … MaxSteps = logged in).</summary>
    public static int LoadingStep;
    public static int MaxSteps = 10;
    /// <summary>The game service id the account was registered with.</summary>
    public static string UserServiceID = string.Empty;

    public Slider ProgressBar;
    public Text StageLabel;
    public Slider FileProgressBar;
    public GameObject UpdateDialogue;

    private static readonly string[] StageNames = { "Connected", "Reading game data", "Logging in", "Game data loaded" };

    private bool loadingShown;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        UpdateDialogue.SetActive(false);
        FileProgressBar.gameObject.SetActive(false);
        loadingShown = true;
        ServerController.Instance.Connect();
    }

    void Update()
    {
        ProgressBar.value = Mathf.Clamp01((float)LoadingStep / MaxSteps);
        if (LoadingStep < MaxSteps)
        {
            loadingShown = true;
        }
        else if (loadingShown)
        {
            loadingShown = false;
            Interface.Instance.LoadingPanelState(false);
        }
    }

    public void StartStage(LoadStages stage)
    {
        StageLabel.text = StageNames[(int)stage];
    }

    /// <summary>Progress (0..1) of a file download: the locale, or the static data (isStatic).</summary>
    public void SetFileLoadStatus(float progress, bool isStatic = false)
    {
        FileProgressBar.gameObject.SetActive(true);
        FileProgressBar.value = progress;
        StageLabel.text = isStatic ? "Downloading game data" : "Downloading texts";
    }

    public void EndFileLoad()
    {
        FileProgressBar.gameObject.SetActive(false);
    }

    /// <summary>The client is older than the server accepts (error 101): offer the store page.</summary>
    public void ShowUpdateDialogue()
    {
        UpdateDialogue.SetActive(true);
    }

    /// <summary>The dialogue's button.</summary>
    public void OpenStore()
    {
        Application.OpenURL(ServerController.AppMarketUrl);
    }
}
