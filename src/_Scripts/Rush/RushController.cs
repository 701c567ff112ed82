/*
 * Runs the rush button's countdown and offers helpers shared by the rush screens. The countdown
 * coroutine shows either the time left on the player's shield or the time until the next rush. It
 * ticks once a second on the button and in rushWindow, and ends by showing the battle label. It
 * restarts when the object is enabled and on every language change. The static helpers pick icons,
 * label keys and star ratings, and convert unit data for cards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class RushController : MonoBehaviour
{
    #region Singleton
    public static RushController Instance = null;
    #endregion

    public int rushGolddMax;
    public int[] rushReputation = new int[4];

    #region MonoBehaviour
    void Awake()
    {
        Instance = this;

        // Restarting on a language change fetches the closing label again in the new language.
        ServerController.OnLanguageChange += StartuRushTimer;
    }

    void OnEnable()
    {
        StartuRushTimer();
    }

	#endregion      
	 
	#region Common
	
    /// <summary>
    /// Goes through Instance, so some instance must already have run Awake.
    /// </summary>
    public static void CheckButton(bool state) {
      Instance.rushButton.SetActive(state);
    }
    
    #endregion

    [Header("Assets")]
    public Sprite[] historyRushSwords;
    public Sprite[] historyRushShields;
    public Vector2[] rushIcoRect;
    public Color[] CardColors;

    [Header("Timers")]
    public Text buttonTimer;

    #region RushWindow
    public RushWindow rushWindow;
    #endregion

    #region RushButton Timings
    [Header("Rush button")]
    public GameObject rushButton;
    public GameObject shieldObject;
    public GameObject rushObject;
    #endregion

    TimeSpan rushTimer;
    WaitForSeconds second = new WaitForSeconds(1);
    bool isActivateCoroutine;

    #region Common Func
    public Sprite GetRushIco(RushState rushState){
        switch(rushState){
            case RushState.WIN:
                return historyRushSwords[1];
            case RushState.LOOSE:
                return historyRushSwords[0];
            case RushState.DEFENDED:
                return historyRushShields[1];
            case RushState.REVENGE:
                return historyRushShields[0];
            default:
                return null;
        }

    }
    #endregion

    /// <summary>
    /// A coroutine cannot start on an inactive object, so in that case this only sets
    /// isActivateCoroutine and returns; OnEnable starts the timer once the object is active.
    /// Stopping all coroutines first keeps a single countdown running.
    /// </summary>
    public void StartuRushTimer()
    {
        if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            isActivateCoroutine = true;
            return;
        }
        StopAllCoroutines();
        StartCoroutine(UpdateRushTimer());
    }

    IEnumerator UpdateRushTimer()
    {
        // The shield counts only while it ends in the future and ends later than the last rush.
        bool isUseShiled = Player.rushInfo.shieldRushTime > TimeController.ServerTime && Player.rushInfo.shieldRushTime > Player.rushInfo.lastRushTime;
        shieldObject.SetActiveSafe(isUseShiled);
        rushObject.SetActiveSafe(!isUseShiled);
        StaticClasses.Rush rushBalanceData;
        // Waits frame by frame until rush balance data exists for the player's level.
        do
        {
            rushBalanceData = StaticData.Instance.Get.GetRush(Player.Level);
            yield return null;
        }
        while (rushBalanceData == null);
        // Example without a shield: a last rush at 1000, condition_time_search 600 and server time
        // 1300 leave 300 seconds.
        rushTimer = isUseShiled
           ? Interface.GetTimeSpan(Player.rushInfo.shieldRushTime - TimeController.ServerTime)
           : Interface.GetTimeSpan(Player.rushInfo.lastRushTime + rushBalanceData.condition_time_search - TimeController.ServerTime);
        buttonTimer.gameObject.SetActive(true);
        // With a shield, the window gets the rush countdown once and is not updated in the loop;
        // only the button counts down the shield.
        if (isUseShiled)
        {
            rushWindow.UpdateTimer(Interface.GetTimeSpan(Player.rushInfo.lastRushTime + rushBalanceData.condition_time_search - TimeController.ServerTime));
        }

        while (true)
        {
            buttonTimer.text = rushTimer.Duration().ToString();
            if (!isUseShiled)
            {
                rushWindow.UpdateTimer(rushTimer);
            }
            if (rushTimer.Duration().TotalSeconds <= 0)
            {
                break;
            }
            // The WaitForSeconds object is cached in a field. Each tick subtracts one second, and
            // the loop stops when the remaining duration reaches zero.
            yield return second;
            rushTimer = rushTimer.Add(new TimeSpan(0, 0, -1));
        }
       buttonTimer.text = TextController.Instance.getText("To_Battle", false);
    }

    /// <summary>
    /// Thresholds: 0.7 or less gives 0 stars, up to 0.85 gives 1, below 1 gives 2, and 1 or more
    /// gives 3; e.g. 0.8 gives 1 and 0.9 gives 2.
    /// </summary>
    public int GetRushStarsValue(float percents)
    {
        int stars = 0;
        if(percents <= 0.7f)
        {
            stars = 0;
        }
        else if (percents <= 0.85f)
        {
            stars = 1;
        }
        else if (percents < 1f)
        {
            stars = 2;
        }
        else if (percents >= 1)
        {
            stars = 3;
        }
        return stars;
    }
    /// <summary>
    /// Fills cards in the dictionary's enumeration order. Units beyond the card count are dropped
    /// and leftover cards are deactivated, e.g. 2 units on 4 cards deactivate cards 2 and 3.
    /// </summary>
    public static void UpdateUnitsCard(RushRes rushRes, ref RushUserUnitCard[] unitCards)
    {
        Dictionary<int, RushUserUnit> units = rushRes.UnitsInfo;
        int i = 0;
        foreach (var unit in units)
        {
            if (i == unitCards.Length)
            {
                break;
            }
            unitCards[i].SetCard(unit.Value);
            i++;
        }
        for (; i < unitCards.Length; i++)
        {
            unitCards[i].Deactivate();
        }
    }

    /// <summary>
    /// Groups units by unitID: the first unit of an ID adds an entry at level 0, and each further
    /// one increments its unitsCount. Three units with ID 7 give one entry, incremented twice.
    /// </summary>
    public static Dictionary<int, RushUserUnit> UserUnitToRushUnits(Dictionary<int, Player.UserUnitInfo> userUnits)
    {
        Dictionary<int, RushUserUnit> units = new Dictionary<int, RushUserUnit>();
        foreach (var unit in userUnits)
        {
            if (units.ContainsKey(unit.Value.unitID))
            {
                units[unit.Value.unitID].unitsCount++;
            }
            else
            {
                units.Add(unit.Value.unitID, new RushUserUnit() { unit_id = unit.Value.unitID, unit_level = 0});
            }
        }
        return units;
    }

    public static string GetLabelByState(RushState state)
    {
        switch (state)
        {
            case RushState.WIN:
                return "Word_Win";
            case RushState.LOOSE:
            // REVENGE shares the lose label with LOOSE.
            case RushState.REVENGE:
                return "Word_Lose";
            case RushState.DEFENDED:
                return "Label_Defended";
            default:
                return string.Empty;
        }
    }
}
