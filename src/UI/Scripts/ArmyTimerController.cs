/*
 * Keeps one BarrackCardTimer per user unit in hire, keyed by user unit id, and syncs the cards
 * with Player.UserUnits whenever the server or the unit buffer reports a change. A repeating
 * one-second UpdateTimes counts the cards down and asks the server to end each overdue hire. It
 * also copies each queue's totals into the static fields. New cards are not put into the
 * dictionary here; they enter it only through addTimerCard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hire queues of the four barracks (hire type 1..4 = BarrackWindow.WindowMode): a BarrackCardTimer per unit
/// in hire, the timers of each queue, and the end of a hire (unit_create_finish) once its time is over.
/// </summary>
public class ArmyTimerController : MonoBehaviour
{
    public static ArmyTimerController Instance;

    // Time left of the whole queue, of the unit in hire, full hire time of that unit, its static unit id.
    public static int Unit1Timer, Unit2Timer, Unit3Timer, Unit4Timer;
    public static int FirstTimer1, FirstTimer2, FirstTimer3, FirstTimer4;
    /// <summary>
    /// These start at 1, the same value written for an empty queue.
    /// </summary>
    public static int FirstCreateTime1 = 1, FirstCreateTime2 = 1, FirstCreateTime3 = 1, FirstCreateTime4 = 1;
    public static int LastHireUnit1, LastHireUnit2, LastHireUnit3, LastHireUnit4;

    public GameObject TimerCardPrefab;
    // Holders of the waiting cards, index = hire type (0 unused).
    public Transform[] CardWaitContainer = new Transform[5];

    /// <summary>
    /// Seconds to wait for the server to end a hire before asking again.
    /// </summary>
    private const int END_RETRY_SECONDS = 5;

    /// <summary>
    /// Cards by user unit id; only addTimerCard adds to this dictionary.
    /// </summary>
    private Dictionary<int, BarrackCardTimer> timerCards = new Dictionary<int, BarrackCardTimer>();
    /// <summary>
    /// Server time of the last end request for each user unit id.
    /// </summary>
    private Dictionary<int, int> endRequests = new Dictionary<int, int>();
    /// <summary>
    /// Per hire type: the user unit id of the lead card last seen, and that card's full hire time,
    /// taken when it became lead.
    /// </summary>
    private int[] leadCards = new int[5];
    private int[] leadCreateTimes = new int[5];

    void Awake()
    {
        Instance = this;

        // Index 0 is skipped. Each empty slot gets an empty holder under this object, so later
        // lookups by hire type do not meet null.
        for (int i = 1; i < CardWaitContainer.Length; i++)
        {
            if (CardWaitContainer[i] == null)
            {
                GameObject holder = new GameObject();
                holder.name = "CardWaitContainer" + i;
                holder.transform.SetParent(transform);
                CardWaitContainer[i] = holder.transform;
            }
        }

        // Every hire event and every unit load rebuilds the cards; OnDestroy removes the same
        // handlers.
        ServerController.OnUnitHireStart += OnHireStarted;
        ServerController.OnUnitHireEnd += UpdateUnitsHire;
        ServerController.OnUnitHireStop += UpdateUnitsHire;
        OnlineBuffer.OnUnitsLoaded += UpdateUnitsHire;
    }

    void Start()
    {
        // Starts the one-second updates without rebuilding the cards.
        resetInvoke(true, 0);
    }

    void OnDestroy()
    {
        ServerController.OnUnitHireStart -= OnHireStarted;
        ServerController.OnUnitHireEnd -= UpdateUnitsHire;
        ServerController.OnUnitHireStop -= UpdateUnitsHire;
        OnlineBuffer.OnUnitsLoaded -= UpdateUnitsHire;
    }

    void OnHireStarted(int userUnitID)
    {
        UpdateUnitsHire();
    }

    public void addTimerCard(int userUnitID, BarrackCardTimer card)
    {
        timerCards[userUnitID] = card;
    }

    /// <summary>
    /// Cancels the hire of a unit in the queue (unit_create_cancel).
    /// </summary>
    public void stopHire(int userUnitID)
    {
        ServerController.Instance.stopHire(userUnitID);
    }

    /// <summary>
    /// Restarts the one-second timer update. windowState 1 = the barrack window opens (its cards are rebuilt), 2 = it closes, 0 = start.
    /// </summary>
    public void resetInvoke(bool restart, int windowState)
    {
        // Cancelling first keeps a single repeating call when this runs again.
        CancelInvoke("UpdateTimes");
        if (windowState == 1)
        {
            UpdateUnitsHire();
        }
        if (restart)
        {
            // The first update comes one second after the call, then one every second.
            InvokeRepeating("UpdateTimes", 1f, 1f);
        }
    }

    /// <summary>
    /// Seconds until the whole hire queue of the type is done.
    /// </summary>
    public int GetTypedTimer(int type)
    {
        int left = 0;
        foreach (BarrackCardTimer card in timerCards.Values)
        {
            if (card.Queque == type)
            {
                // The queue ends when its latest card ends: cards ending in 30 and 90 seconds give
                // 90. Overdue cards and an empty queue give 0.
                left = Math.Max(left, card.time - TimeController.ServerTime);
            }
        }
        return left;
    }

    public void ActivateCardHolder(int type)
    {
        for (int i = 1; i < CardWaitContainer.Length; i++)
        {
            // Only the holder of the chosen type stays active; type 0 or an out-of-range type
            // hides them all.
            CardWaitContainer[i].gameObject.SetActive(i == type);
        }
    }

    /// <summary>
    /// Rebuilds the cards from the player's units in hire (not built, with a finish time).
    /// </summary>
    public void UpdateUnitsHire()
    {
        Dictionary<int, Player.UserUnitInfo> queue = new Dictionary<int, Player.UserUnitInfo>();
        foreach (KeyValuePair<int, Player.UserUnitInfo> unit in Player.UserUnits)
        {
            // A unit counts as in hire when it is not yet hired and has a finish timestamp.
            if (!unit.Value.unitIsHired && unit.Value.unitTimestamp > 0)
            {
                queue.Add(unit.Key, unit.Value);
            }
        }

        // Ids are collected first because the dictionary cannot change while it is being
        // enumerated.
        List<int> gone = new List<int>();
        foreach (int userUnitID in timerCards.Keys)
        {
            if (!queue.ContainsKey(userUnitID))
            {
                gone.Add(userUnitID);
            }
        }
        foreach (int userUnitID in gone)
        {
            BarrackCardTimer card = timerCards[userUnitID];
            timerCards.Remove(userUnitID);
            // Dropping the end request lets a unit that is hired again ask the server at once.
            endRequests.Remove(userUnitID);
            if (card != null)
            {
                // Unparenting first takes the card out of its holder at once, since Destroy only
                // completes at the end of the frame.
                card.transform.SetParent(null);
                Destroy(card.gameObject);
            }
        }

        foreach (KeyValuePair<int, Player.UserUnitInfo> unit in queue)
        {
            BarrackCardTimer card;
            if (timerCards.TryGetValue(unit.Key, out card))
            {
                // A changed finish time from the server moves the card's end instead of rebuilding
                // the card.
                if (card.time != unit.Value.unitTimestamp)
                {
                    card.updateEndTime(unit.Value.unitTimestamp);
                }
            }
            else
            {
                // The holder is chosen by the hire type of the static unit id.
                int type = BalanceController.Instance.GetHireType(unit.Value.unitID);
                Transform container = CardWaitContainer[type];
                GameObject cardObject = Instantiate(TimerCardPrefab, container.position, Quaternion.identity, container);
                // setCard receives the user unit id, the static unit id, the finish time and the
                // type.
                cardObject.GetComponent<BarrackCardTimer>().setCard(unit.Key, unit.Value.unitID, unit.Value.unitTimestamp, type);
            }
        }

        // For hire types 1 to 4, the card that finishes first in each queue is marked as the
        // active one.
        for (int type = 1; type < 5; type++)
        {
            BarrackCardTimer lead = GetLeadCard(type);
            if (lead != null)
            {
                lead.SetAsNewActive();
            }
        }

        // The timers refresh at once instead of waiting up to a second.
        UpdateTimes();
    }

    /// <summary>
    /// Updates the cards and the queue timers, and ends the hires whose time is over.
    /// </summary>
    public void UpdateTimes()
    {
        int now = TimeController.ServerTime;

        foreach (KeyValuePair<int, BarrackCardTimer> card in timerCards)
        {
            // The card shows the remaining seconds, never below 0.
            card.Value.updateTimer(Math.Max(0, card.Value.time - now));

            int requested;
            // An end request counts as pending for END_RETRY_SECONDS. If it was asked at 100 and
            // the card is still listed, it is asked again no earlier than 105.
            bool waiting = endRequests.TryGetValue(card.Key, out requested) && now - requested < END_RETRY_SECONDS;
            // Only strictly past the finish time; at the exact finish second nothing is sent yet.
            if (now > card.Value.time && !waiting)
            {
                endRequests[card.Key] = now;
                ServerController.Instance.endHire(card.Key);
            }
        }

        for (int type = 1; type < 5; type++)
        {
            BarrackCardTimer lead = GetLeadCard(type);
            int firstLeft = 0;
            int unitID = 0;
            if (lead != null)
            {
                firstLeft = Math.Max(0, lead.time - now);
                Player.UserUnitInfo unit;
                // The lead card holds a user unit id; the static unit id comes from the player's
                // unit.
                if (Player.UserUnits.TryGetValue(lead.GetUnitID(), out unit))
                {
                    unitID = unit.unitID;
                }
                // The full hire time is caught when a card becomes lead, as its time left at that
                // moment, at least 1. A lead with 120 seconds left keeps 120 while firstLeft
                // falls.
                if (leadCards[type] != lead.GetUnitID())
                {
                    leadCards[type] = lead.GetUnitID();
                    leadCreateTimes[type] = Math.Max(1, firstLeft);
                }
            }
            else
            {
                leadCards[type] = 0;
                // An empty queue gives no unit, 0 seconds left and a full time of 1.
                leadCreateTimes[type] = 1;
            }
            SetTypeTimers(type, GetTypedTimer(type), firstLeft, leadCreateTimes[type], unitID);
        }

        // The window's total time follows the mode currently shown.
        BarrackWindow.AllTimeLeft = GetTypedTimer((int)BarrackWindow.CurrentMode);
        if (BarrackWindow.Instance != null && BarrackWindow.Instance.gameObject.activeInHierarchy)
        {
            BarrackWindow.Instance.UpdateLabels();
        }
    }

    BarrackCardTimer GetLeadCard(int type)
    {
        BarrackCardTimer lead = null;
        foreach (BarrackCardTimer card in timerCards.Values)
        {
            // The lead is the card with the earliest finish time; on a tie, the first card
            // enumerated stays.
            if (card.Queque == type && (lead == null || card.time < lead.time))
            {
                lead = card;
            }
        }
        return lead;
    }

    /// <summary>
    /// Copies one hire type's values into its numbered static fields; any other type is ignored.
    /// </summary>
    static void SetTypeTimers(int type, int queueLeft, int firstLeft, int firstCreateTime, int unitID)
    {
        switch (type)
        {
            case 1:
                Unit1Timer = queueLeft;
                FirstTimer1 = firstLeft;
                FirstCreateTime1 = firstCreateTime;
                LastHireUnit1 = unitID;
                break;
            case 2:
                Unit2Timer = queueLeft;
                FirstTimer2 = firstLeft;
                FirstCreateTime2 = firstCreateTime;
                LastHireUnit2 = unitID;
                break;
            case 3:
                Unit3Timer = queueLeft;
                FirstTimer3 = firstLeft;
                FirstCreateTime3 = firstCreateTime;
                LastHireUnit3 = unitID;
                break;
            case 4:
                Unit4Timer = queueLeft;
                FirstTimer4 = firstLeft;
                FirstCreateTime4 = firstCreateTime;
                LastHireUnit4 = unitID;
                break;
        }
    }
}
