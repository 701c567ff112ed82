using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Game core: map mode, current city, quest and battle, language, volumes, taxes and the switch between
/// the main scene and the battle scene.
/// </summary>
public class MainController : MonoBehaviour
{
    // Battle first: PlayerZone.SetPosition places the player's zone on a battle map when MapMode == 0.
    public enum MapModes
    {
        Battle,
        Editor,
        Test,
        Live,
        Raid
    }

    public enum ProfileType
    {
        MyProfile,
        OtherPlayer
    }

    public const string MAIN_SCENE = "main";
    public const string BATTLE_SCENE = "battle";

    public static MainController Instance;

    public static BattleType CurrentBattleType = BattleType.CityCapture;
    public static bool InBattle;
    public static bool AutoVictory;
    public static int LastBattleResult;
    public static int LastCityID;
    public static int LastGoldValue;
    public static int LastCrystalsValue;

    public static int CurrentLanguage;
    public static float SoundVolume;
    public static float MusicVolume;

    /// <summary>Taxes collected so far (city_tax_calculate).</summary>
    public static int goldTax;
    public static int prodTax;
    /// <summary>Hourly income of the capital and the captured cities.</summary>
    public static int goldTaxPerHour;
    public static int prodTaxPerHour;

    public static readonly Vector2 ZeroVector = Vector2.zero;
    public static readonly Vector3 OneVector = Vector3.one;

    public MapModes MapMode = MapModes.Live;
    public ProfileType ProfileMode = ProfileType.MyProfile;
    public CityBalance CurrentCity;
    public Quest CurrentQuest;
    /// <summary>Map of the test battle (tutorial), a Resources file under Battle/.</summary>
    public string BattleMapID = "1_1";

    private bool isTestBattle;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
    }

    public void SetCurrentCity(CityBalance city)
    {
        CurrentCity = city;
    }

    public void StartCityCapture()
    {
        ServerController.Instance.StartCityCapture(CurrentCity.ID);
    }

    public void ToTestBattle()
    {
        isTestBattle = true;
        MapMode = MapModes.Test;
        CurrentBattleType = BattleType.CityCapture;
        // It is fought at the island's first city (BattleMapID is that city's map).
        CurrentCity = BalanceController.Instance.GetCityBalance(MapController.Instance.GetCity(0).StaticCityID);
        SwitchToBattle();
    }

    /// <summary>
    /// The league defence editor: the battle scene in Editor mode, with the saved defence army and no enemy (not a
    /// battle type that loads an opponent's army); BattleInterface.CloseEditorBattle saves it and comes back.
    /// </summary>
    public void ToDefenceEditor()
    {
        isTestBattle = false;
        MapMode = MapModes.Editor;
        CurrentBattleType = BattleType.Quest;
        SwitchToBattle();
    }

    public void ToBattle()
    {
        isTestBattle = false;
        MapMode = MapModes.Battle;
        SwitchToBattle();
    }

    private void SwitchToBattle()
    {
        InBattle = true;
        if (Interface.Instance != null)
        {
            Interface.Instance.LoadingPanelState(true);
        }
        // The main scene's content stays alive under the battle: the battle scripts use its controllers.
        if (StaticContent.Instance != null)
        {
            DontDestroyOnLoad(StaticContent.Instance.gameObject);
        }
        SceneManager.LoadScene(BATTLE_SCENE);
    }

    /// <summary>Hides the loading screen once the battle scene is built.</summary>
    public void FadeLoadingScreen()
    {
        if (Interface.Instance != null)
        {
            Interface.Instance.LoadingPanelState(false);
        }
    }

    /// <summary>
    /// Sends the finish command of the current battle type (result: 1 = win, 0 = loss); ServerController
    /// then opens the battle result window. The test battle of the tutorial is not sent.
    /// </summary>
    public void FinishBattle(int result)
    {
        LastBattleResult = result;
        if (isTestBattle)
        {
            // The tutorial goes on with its next step once back from its test battle.
            TutorialEngine.Instance.SetStep(TutorialEngine.Instance.GetNextStep(TutorialEngine.Instance.CurrentStepID), true);
            return;
        }

        ServerController server = ServerController.Instance;
        switch (CurrentBattleType)
        {
            case BattleType.CityCapture:
                server.FinishCityCapture(CurrentCity.DynamicID, result, false);
                break;
            case BattleType.Quest:
                server.FinishQuest(CurrentQuest.DynamicQuestID, result);
                break;
            case BattleType.PVP:
                server.FinishLeagueFight(OnlineBuffer.Instance.CurrentEnemy.ID, result);
                break;
            case BattleType.ClanWar:
                server.FinishClanFight(OnlineBuffer.Instance.CurrentEnemy.ID, result);
                break;
            case BattleType.Raid:
                server.RushFightFinish(OnlineBuffer.Instance.CurrentEnemy.ID, result);
                break;
        }
    }

    public void ToMainScene()
    {
        InBattle = false;
        isTestBattle = false;
        MapMode = MapModes.Live;
        SceneManager.LoadScene(MAIN_SCENE);
        if (StaticContent.Instance != null)
        {
            StaticContent.Instance.Show();
        }
    }

    /// <summary>Opens the victory or the defeat window of the last battle; after a fight, once its finish is answered, as the window shows what the answer paid.</summary>
    public void ShowBattleResult()
    {
        if (StaticContent.Instance != null)
        {
            StaticContent.Instance.Show();
        }
        StartCoroutine(OpenBattleResult());
    }

    IEnumerator OpenBattleResult()
    {
        while (!ServerController.Instance.IsCommandReady("tournament_fight_finish") || !ServerController.Instance.IsCommandReady("clan_war_fight_finish") || !ServerController.Instance.IsCommandReady("rush_fight_finish"))
        {
            yield return null;
        }
        if (LastBattleResult == 1)
        {
            Interface.Instance.OpenVictoryWindow();
        }
        else
        {
            Interface.Instance.OpenLoseWindow();
        }
    }

    public void SetLanguage(int code)
    {
        if (code == CurrentLanguage && ServerController.LocalizationKey.Length > 0)
        {
            return;
        }
        CurrentLanguage = code;
        ServerController.Instance.ChangeLocalization(code);
    }

    /// <summary>Hourly gold and provision income: the capital's houses and mills plus the captured cities.</summary>
    public void UpdateTaxPerHour()
    {
        int gold = 0;
        int provision = 0;
        if (CapitalController.Instance != null)
        {
            gold = CapitalController.Instance.GetHousesIncome();
            provision = CapitalController.Instance.GetWindMillIncome();
        }

        BalanceController bc = BalanceController.Instance;
        foreach (KeyValuePair<int, IslandInfo> island in bc.GlobalIslandList)
        {
            foreach (int cityID in island.Value.CityList)
            {
                CityBalance city = bc.GetCityBalance(cityID);
                if (city != null && city.Captured > 0)
                {
                    city.getRewardAmount(ref provision, ref gold);
                }
            }
        }

        goldTaxPerHour = gold;
        prodTaxPerHour = provision;
    }

    /// <summary>Shop amount of a pack: its base amount plus the given hours of the player's hourly income.</summary>
    public static int GetShopCurrencyWithTax(int amount, int taxPerHour, int taxHours)
    {
        return amount + taxPerHour * taxHours;
    }

    /// <summary>"hh:mm:ss" (with days in front when longer than a day), or "mm:ss" when not full.</summary>
    public static string SecondsToTimer(int seconds, bool full = true)
    {
        TimeSpan time = TimeController.GetTimeSpan(Math.Max(0, seconds));
        if (!full)
        {
            return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
        }
        string timer = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        if (time.Days > 0)
        {
            return MutableString.Start.Add(time.Days).Add(" ").Add(TextController.Instance.getText("L_Day")).Add(" ").Add(timer).Build();
        }
        return timer;
    }

    public static TimeSpan GetTimeSpan(int seconds)
    {
        return TimeController.GetTimeSpan(seconds);
    }
}
