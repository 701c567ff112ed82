/*
 * Holds the player's expeditions and commanders as sent by the server and drives the expedition
 * windows. SetUserExpeditions stores the expeditions and computes each unit's expedition value.
 * For each new expedition id it then builds a timeline of event messages and a list of running
 * revenue totals. Finally it asks the server to finish any expedition whose return time has
 * passed. UpdateExpeditionCommanders groups commanders by the expedition they belong to, with key
 * 0 holding free ones. curExpWindowID selects the shown expedition, with -1 meaning the
 * new-expedition window.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExpeditionController : MonoBehaviour
{
    public static ExpeditionController Instance;
    [SerializeField] private Sprite[] bgSprites;
    [SerializeField] private Sprite[] commandersIco;
    [SerializeField] private NewExpeditionWindow newExpedition;
    [SerializeField] private CurExpeditionWindow curExpWindow;
    [SerializeField] private GameObject arrows;
    [SerializeField] private Color[] icoColors;
    /// <summary>
    /// Per-slot command point cap; OpenExpeditionWindow overwrites it with the level's
    /// command_points_per_slot.
    /// </summary>
    public static int maxSlotComPoint = 80;
    private ServerResponces.Expedition[] userExpeditions;
    private int totalCommanderCount;
    private int commanderValue;
    private int curExpWindowID = 0;
    private Dictionary<int, List<ExpeditionMessage>> expeditionMessages = new Dictionary<int, List<ExpeditionMessage>>();
    private Dictionary<int, List<ExpeditionMessageRevenue>> expeditionRevenues = new Dictionary<int, List<ExpeditionMessageRevenue>>();
    /// <summary>
    /// Built by UpdateExpeditionCommanders and keyed by user_expedition_id, with 0 for commanders
    /// not on an expedition.
    /// </summary>
    private Dictionary<int, List<ExpeditionUserCommander>> expeditionCommanders;


    public int TotalCommanderCount
    {
        get
        {
            return totalCommanderCount;
        }
    }

    public int CommanderValue
    {
        get
        {
            return commanderValue;
        }
    }

    public static int SlotComandPoints
    {
        get
        {
            // Points one more slot may use: the level total minus the points already placed,
            // capped by maxSlotComPoint. With total 100 and 30 used this is min(70, 80) = 70; with
            // 10 used it is min(90, 80) = 80.
            int maxPoints = StaticData.Instance.Get.CurExpeditoinLevel().expedition_command_points - Instance.newExpedition.CurSlotComandPoints;
            return maxPoints < maxSlotComPoint ? maxPoints : maxSlotComPoint;
        }
    }

    public static NewExpeditionWindow NewExpedition
    {
        get { return Instance.newExpedition; }
    }

    public int ExpeditionsCount
    {
        get { return userExpeditions == null ? 0 : userExpeditions.Length; }
    }

    /// <summary>
    /// These accessors expect curExpWindowID to be a valid index, not -1. The event lists also need
    /// CalcExpeditionMessages to have run for that id.
    /// </summary>
    public ServerResponces.Expedition CurExpedition
    {
        get { return userExpeditions[curExpWindowID]; }
    }

    public List<ExpeditionMessageRevenue> EventRevenues
    {
        get { return expeditionRevenues[userExpeditions[curExpWindowID].id]; }
    }

    public List<ExpeditionMessage> CurExpeditionEvents
    {
        get { return expeditionMessages[userExpeditions[curExpWindowID].id]; }
    }

    public List<ExpeditionUserCommander> CurExpeditionCommaders
    {
        // Returns null when the expedition has no commanders.
        get { return expeditionCommanders.ContainsKey(userExpeditions[curExpWindowID].id) ? expeditionCommanders[userExpeditions[curExpWindowID].id] : null; }
    }

    public List<ExpeditionUserCommander> FreeExpeditionCommaders
    {
        get { return expeditionCommanders.ContainsKey(0) ? expeditionCommanders[0] : null; }
    }

    void Awake()
    {
        Instance = this;
    }

    public void OpenExpeditionWindow(int windowIndex = -1)
    {
        ExpeditionController.maxSlotComPoint = StaticData.Instance.Get.CurExpeditoinLevel().command_points_per_slot;
        if (windowIndex == -1)
        {
            // windowIndex is only compared with -1; other values keep the current curExpWindowID.
            // Setting the index to ExpeditionsCount first makes GetStartWindow's >= -1 test pass.
            // The new-expedition window then opens whenever the level allows more expeditions, and
            // the first expedition opens otherwise.
            curExpWindowID = ExpeditionsCount;
            curExpWindowID = GetStartWindow(true);
        }
        ActivateWindow();
    }

    void ActivateWindow()
    {
        if (curExpWindowID == -1)
        {
            Interface.Instance.NewExpeditionWindowState(true);
        }
        else
        {
            Interface.Instance.ExpeditionWindowState(true);
        }
        // Shows the arrows when at least one expedition exists.
        Instance.UpdateArrowsActive(false);
    }

    public Sprite GetSlotCard(ExpeditionSlotState expeditionSlotState)
    {
        // bgSprites is indexed by the enum's integer value.
        return Instance.bgSprites[(int)expeditionSlotState];
    }

    public Color GetColor(bool isDied)
    {
        // false gives index 0 and true gives index 1.
        return icoColors[System.Convert.ToInt32(isDied)];
    }

    public Sprite GetCommanderIco(int rank)
    {
        // Ranks start at 1, so rank 1 uses the first icon.
        return commandersIco[rank - 1];
    }

    public static int UnitsAlreadyUsedCount(int unitID)
    {
        return Instance.newExpedition.UnitsAlreadyUsedCount(unitID);
    }

    public int GetFreeCommanderWithID(int id)
    {
        // Needs the free-commander entry (key 0) to exist. Returns the user ID of the first free
        // commander of that type, or -1.
        List<ExpeditionUserCommander> tempCommanders = expeditionCommanders[0];
        for (int i = 0; i < tempCommanders.Count; i++)
        {
            if (tempCommanders[i].commanderID == id){
                return tempCommanders[i].userCommanderID;
            }
        }
        return -1;
    }

    public void ChangeWindow(int direction)
    {
        curExpWindowID += direction;
        // Stepping past either end wraps through GetStartWindow. Take 3 expeditions and a cap of
        // 5: forward from 2 reaches 3 and shows the new window (-1), and forward from -1 gives 0.
        // Back from 0 gives -1, which stays -1. Back from -1 gives -2, which fails the >= -1 test
        // and shows expedition 2.
        if(curExpWindowID == ExpeditionsCount || curExpWindowID <= -1)
        {
            curExpWindowID = GetStartWindow(direction > 0);
        }
        ActivateWindow();
    }

    int GetStartWindow(bool isForward)
    {
        // -1 is returned only while the level's expedition_number exceeds the current count and
        // the index did not come from stepping back past -1.
        if(StaticData.Instance.Get.CurExpeditoinLevel().expedition_number > ExpeditionsCount && curExpWindowID >= -1)
        {
            return -1;
        }
        else
        {
            return isForward ? 0 : ExpeditionsCount - 1;
        }
    }

    public void SetUserExpeditions(ServerResponces.Expedition[] userExpeditions)
    {
        this.userExpeditions = userExpeditions;
        // Unit values are computed before messages because CalcRealExpValueEnd reads them.
        CalcUnitExpValues();
        CalcExpeditionMessages();
        CheckExpeditionsEnd();
    }

    public void UpdateExpeditionCommanders(ServerResponces.ExpeditionCommander[] commanders)
    {
        // The dictionary and both totals are rebuilt from scratch on each call.
        expeditionCommanders = new Dictionary<int, List<ExpeditionUserCommander>>();
        commanderValue = 0;
        totalCommanderCount = 0;
        for (int i = 0; i < commanders.Length; i++)
        {
            // Entries with commander_id 0 are logged and skipped.
            if(commanders[i].commander_id == 0)
            {
                LogController.Log("Commander with zero", LogController.LogType.Error);
                continue;
            }
            if (!expeditionCommanders.ContainsKey(commanders[i].user_expedition_id))
            {
                expeditionCommanders.Add(commanders[i].user_expedition_id, new List<ExpeditionUserCommander>());
            }
            StaticClasses.ExpeditionCommander tempCommanderInfo = StaticData.Instance.Get.GetExpeditionCommander(commanders[i].commander_id);
            // commanderValue adds the rank's commander_points for each commander, free or
            // assigned.
            commanderValue += StaticData.Instance.Get.GetExpeditionCommanderRank(tempCommanderInfo.rank_id).commander_points;
            totalCommanderCount++;
            expeditionCommanders[commanders[i].user_expedition_id].Add(new ExpeditionUserCommander { userCommanderID = commanders[i].id, commanderID = commanders[i].commander_id, bonusType = tempCommanderInfo.bonusType, bonusValue = tempCommanderInfo.curBonusAmount });
        }
    }

    void CalcUnitExpValues()
    {
        for (int i = 0; i < userExpeditions.Length; i++)
        {
            for (int q = 0; q < userExpeditions[i].units.Length; q++)
            {
                ServerResponces.ExpeditionUnit curUnit = userExpeditions[i].units[q];
                // The expedition value is the level's per-unit value times squad_units_count, e.g.
                // 5 × 4 = 20.
                curUnit.expeditionValue = BalanceController.Instance.GetUnitInfo(curUnit.unit_id).levelsList[curUnit.level].expeditionValue * BalanceController.Instance.GetUnitInfo(curUnit.unit_id).squad_units_count;
            }
        }
    }

    void CalcRealExpValueEnd(int expeditionIndex)
    {
        int totalEvgr = 0;
        for (int i = 0; i < userExpeditions[expeditionIndex].units.Length; i++)
        {
            totalEvgr += userExpeditions[expeditionIndex].units[i].expeditionValue;
        }
        List<ExpeditionMessageRevenue> tempRevenueMessages = expeditionRevenues[userExpeditions[expeditionIndex].id];
        // Replaces the last running total's expeditionValue with the summed unit values.
        tempRevenueMessages[tempRevenueMessages.Count - 1].expeditionValue = totalEvgr;
    }

    void CalcExpeditionMessages()
    {
        for (int i = 0; i < userExpeditions.Length; i++)
        {
            ServerResponces.Expedition curExpedition = userExpeditions[i];
            int curTime = curExpedition.start_timestamp;
            if (expeditionMessages.ContainsKey(curExpedition.id))
            {
                // Already processed ids are skipped, so repeated server updates do not duplicate
                // messages or totals.
                continue;
            }
            expeditionMessages.Add(curExpedition.id, new List<ExpeditionMessage>());
            expeditionRevenues.Add(curExpedition.id, new List<ExpeditionMessageRevenue>());
            // A zero entry seeds the list, so the first event has a previous total to add to.
            expeditionRevenues[curExpedition.id].Add(new ExpeditionMessageRevenue());
            List<ExpeditionMessage> tempMessages = expeditionMessages[curExpedition.id];
            for (int q = 0; q < curExpedition.events.Length; q++)
            {
                StaticClasses.ExpeditionEvent[] curEvents = StaticData.Instance.Get.ExpeditoinEventsOfID(curExpedition.events[q].expedition_event_id);
                CalcExpeditionMessagesRevenue(curExpedition, curExpedition.events[q]);
                for (int w = 0; w < curEvents.Length; w++)
                {                    
                    tempMessages.Add(new ExpeditionMessage { expeditionID = curEvents[w].id, time = curTime, eventNumber = q });
                    // Messages are spaced 60 seconds apart from start_timestamp across all events,
                    // e.g. 1000, 1060 and 1120 for three static rows.
                    curTime += 60;
                }
            }
            CalcRealExpValueEnd(i);
        }
    }

    void CalcExpeditionMessagesRevenue(ServerResponces.Expedition expedition, ServerResponces.ExpeditionEvent expeditionEvent)
    {
        StaticClasses.ExpeditionRevenue curRevenue = StaticData.Instance.Get.GetExpeditionRevenue(expedition.revenue_scenario_id);
        StaticClasses.ExpeditionComplexity curComplexity = StaticData.Instance.Get.GetExpeditionCmplexity(expeditionEvent.expedition_complexity_id);
        List<ExpeditionMessageRevenue> expedRevenuesForExpedit = expeditionRevenues[expedition.id];
        ExpeditionMessageRevenue lastRevenueMessage = expedRevenuesForExpedit[expedRevenuesForExpedit.Count - 1];
        // Each event appends running totals: the previous entry plus this complexity's exp, value
        // and revenue. Exp of 10 and then 15 gives 10, then 25.
        expeditionRevenues[expedition.id].Add(new ExpeditionMessageRevenue { exp = curComplexity.expedition_exp + lastRevenueMessage.exp, expeditionValue = curComplexity.expedition_value + lastRevenueMessage.expeditionValue, revenueCount = curComplexity.revenue + lastRevenueMessage.revenueCount });
    }

    public void CheckExpeditionsEnd()
    {
        for (int i = 0; i < userExpeditions.Length; i++)
        {
            ServerResponces.Expedition curExpedition = userExpeditions[i];
            // A return_timestamp of 0 counts as unset; otherwise a finish is requested once server
            // time reaches it.
            if (curExpedition.return_timestamp != 0 && curExpedition.return_timestamp - TimeController.ServerTime <= 0)
            {
                ServerController.Instance.ExpeditionAction(userExpeditions[i].id, "expedition_finish");
            }
        }
    }

    public void UpdateArrowsActive(bool isForseDeact = false)
    {
        // Needs userExpeditions to be set; true forces the arrows hidden.
        arrows.SetActiveSafe(!isForseDeact && userExpeditions.Length > 0);
    }

    public static string GenerateCommanderLabel(int commanderID, int rankID)
    {
        // Joins the localized rank and name, e.g. from keys general_ranks2 and commander_name5.
        return MutableString.Start
            .Add(TextController.Instance.getText("general_ranks" + rankID))
            .Add(" ")
            .Add(TextController.Instance.getText("commander_name" + commanderID))
            .ToString();
    }
}
