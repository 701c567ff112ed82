/*
 * Clickable daily bonus chest. A click asks the server for the bonus, and the chest shows a
 * countdown to the next one. Two static events drive it: OnChestOpened fills the reward panel from
 * the current bonus and restarts the timer, while OnChestUpdate only restarts it. TimerActive sets
 * visibility from the bonus flag and the DailyBonus lock, then starts or stops UpdateTimer, which
 * ends once the remaining time turns negative.
 */
using System;
using System.Collections;
using UnityEngine;

public class DailyChest : SpriteButton
{

    [SerializeField]
    private TMPro.TextMeshPro timer;
    [SerializeField]
    private DailyChestPanel dailyChestPanel;



    public static Action OnChestOpened;
    public static Action OnChestUpdate;

    private bool isDisableObtain = false;

    private void Awake()
    {
        // Handlers are added in Awake and removed in OnDestroy, so they stay subscribed while the
        // object is disabled.
        OnChestOpened += StartBonusAnim;
        OnChestUpdate += UpdateData;
    }

    private void OnDestroy()
    {
        OnChestOpened -= StartBonusAnim;
        OnChestUpdate -= UpdateData;
    }

    private void OnEnable()
    {
        TimerActive(true);
    }

    private void OnDisable()
    {
        TimerActive(false);
    }

    private void UpdateData()
    {
        TimerActive(true);
    }

    public void Click()
    {
        ServerController.Instance.ObtainDailyBonus();
    }

    private void StartBonusAnim()
    {
        // The panel shows the bonus just obtained (CurBonusData), while the timer below counts
        // toward NextBonusData.
        dailyChestPanel.SetChestData(OnlineBuffer.Instance.dailyBonusController.CurBonusData.dailyBonusID);

        UpdateData();
    }

    IEnumerator UpdateTimer (int chestID)
    {
        // chestID is used only to look up the cooldown added to the next bonus start time.
        StaticClasses.DailyBonus daily = StaticData.Instance.Get.GetDailyBonus(chestID);

        while (true)
        {
            // Remaining time is the next bonus start plus the cooldown, minus server time. For
            // example, start 1000, cooldown 86400 and server time 50000 leave 37400 seconds.
            TimeSpan timeRemain = TimeController.GetTimeSpan(OnlineBuffer.Instance.dailyBonusController.NextBonusData.startTime + daily.cooldown).Subtract(TimeController.GetTimeSpan(TimeController.ServerTime));

            timer.text = TimeController.TSToString(timeRemain, TimeController.TimeFormat.HOURS);

            // The text is written before this check, and the loop ends on the first negative
            // remainder, not at zero.
            if (timeRemain.TotalSeconds < 0)
                break;

            yield return TimeController.WaitOneSecond;
        }

        // After expiry, TimerActive(false) hides the timer text, stops coroutines and re-evaluates
        // visibility.
        TimerActive(false);
    }


    private void TimerActive(bool isActive)
    {
        // The object is shown only when a bonus exists and the DailyBonus lock is open. Hiding it
        // triggers OnDisable, which calls TimerActive(false) again.
        gameObject.SetActiveSafe(DailyBonusController.IsHaveBonus && !LockController.Instance.Get.GetLockObject(LockController.LockObject.LockObjectType.DailyBonus).IsLocked());

        // With no bonus, the timer and coroutines are left untouched.
        if (!DailyBonusController.IsHaveBonus)
            return;

        timer.enabled = isActive;

        isDisableObtain = isActive;

        if (isActive)
        {
            StartCoroutine(UpdateTimer(OnlineBuffer.Instance.dailyBonusController.NextBonusData.dailyBonusID));
        }
        else
        {
            StopAllCoroutines();
        }
    }
}
