/*
 * Shows the running expedition: a paged history of past events, the reward earned so far, unit
 * slot health, and either return controls or a countdown to the return. UpdateWindow rebuilds
 * everything from ExpeditionController and static data, on enable and then every 30 seconds, in an
 * order where later steps read fields set by earlier ones: event stage, page and lost flag first,
 * commander bonuses before rewards and units, unit maxima before health. The expedition counts as
 * lost once every event time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurExpeditionWindow : MonoBehaviour 
{
    /// <summary>
    /// Shared across the SetHP calls of one health pass: whether a slot already shows its HP bar,
    /// and the capacity of dead slots already charged.
    /// </summary>
    public class UnitCardsIteratorRes
    {
        public bool isHPBarActive;
        public int prevUnitHPCount;
        public int prevUnitsExpeditionHP;
    }

	/// <summary>
	/// Sums of the bonuses of all commanders on the expedition, rebuilt by UpdateCommadersBonus.
	/// </summary>
	public struct CommadersBonus
	{
		public float gold;
		public float food;
		public float crystals;
        public float orders;
		public float exp_bonus;
		public float expedition_exp_bonus;
		public float backTime;
		public float expedition_value;
		public float infantry;
		public float shooter;
		public float cavalery;
	}

    private static CurExpeditionWindow Instance;

    [SerializeField]
    private ExpeditionHistoryCard[] historyCards;
    [SerializeField]
    private ExpeditionHistoryCard cardPrev;
    [SerializeField]
    private ExpeditionHistoryCard cardNext;
    [SerializeField]
    private CurExpeditionUnit[] curExpeditionUnits;
    [SerializeField]
    private ScrollRect scroll;
    [SerializeField]
    private GameObject expeditionLostButton;

    [SerializeField]
    [Header("Reward Resources")]
    private Text coinsVal;
    [SerializeField]
    private Text gemsVal;
    [SerializeField]
    private Text expVal;
    [SerializeField]
    private Text ordersVal;
	[SerializeField]
	private Text foodVal;

	[SerializeField]
	private GameObject buttonsContainer;
	[SerializeField]
	private GameObject returningContainer;
    [SerializeField]
    private Text[] returnPrice;

    private int curPage = 0;
    private int pagesCount = 0;
    private int pagesAwailable = 0;
    private int lastEventIndex = 0;

    private bool isExpeditionLost = false;

	private CurExpeditionWindow.CommadersBonus commandersBonus;

    private Coroutine returningRoutine;

    /// <summary>
    /// Events per history page; a page's first event is at curPage * MAX_VISIBLE.
    /// </summary>
    private const int MAX_VISIBLE = 20;

    private WaitForSeconds minute = new WaitForSeconds(30f);

    private void Awake() 
    {
        Instance = this;
    }

    /// <summary>
    /// The coroutine calls UpdateWindow before its first wait, so the window is updated twice here.
    /// </summary>
    private void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(TimeCounter());
        UpdateWindow();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        ExpeditionController.Instance.UpdateArrowsActive(true);
    }

#region UPDATE_DATA
    private void UpdateWindow()
    {
        UpdateLastEventIndex();
        UpdateEvents();
        UpdateCommadersBonus();
        UpdateEventRevenue();
        UpdateUnits();
        UpdateUnitsHealth();
        UpdatePrevNextCards();

		UpdateReturning ();
        UpdateReturnLabel();

        LogController.Log("Cur expedition event " + lastEventIndex, LogController.LogType.Warning);
    }

    /// <summary>
    /// Example with 45 events, the first future one at 23, and 20 history cards: pagesCount 2,
    /// lastEventIndex 23, curPage 1, then 23 / 5 = 4 as the revenue index. With 40 events
    /// pagesCount drops to 1, so no empty page follows a full one.
    /// </summary>
    private void UpdateLastEventIndex()
    {
        pagesCount = ExpeditionController.Instance.CurExpeditionEvents.Count / MAX_VISIBLE;
        if (ExpeditionController.Instance.CurExpeditionEvents.Count % historyCards.Length == 0)
        {
            pagesCount--;
        }
            

        lastEventIndex = CalcLastEventsStage();
        MutableString str = MutableString.Start.Add("Last event stage ").Add(lastEventIndex);
        // Every refresh moves the view back to the page of the current event; when all events have
        // passed, the last event's page is used rather than the one past it.
        pagesAwailable = curPage = (lastEventIndex == ExpeditionController.Instance.CurExpeditionEvents.Count ? lastEventIndex - 1 : lastEventIndex) / MAX_VISIBLE;
  
        //divide events list to index
        lastEventIndex /= 5;
        str.Add(" last event index ").Add(lastEventIndex);

		LogController.Log(str.ToString(), LogController.LogType.Warning);
    }

    /// <summary>
    /// Next is enabled while a later page has reached events; on a lost expedition at or past the
    /// last page it becomes a finish card and is always enabled.
    /// </summary>
    private void UpdatePrevNextCards()
    {
        cardPrev.SetPageChangeCard(ExpeditionHistoryCardState.PREV, curPage > 0);
        ExpeditionHistoryCardState curStage = isExpeditionLost && curPage >= pagesCount ? ExpeditionHistoryCardState.FINISH : ExpeditionHistoryCardState.NEXT;
        cardNext.SetPageChangeCard(curStage, curPage < pagesCount && curPage < pagesAwailable || (isExpeditionLost && curPage >= pagesCount));
    }

    /// <summary>
    /// Fills all MAX_VISIBLE cards, so historyCards needs at least that many; a card shows only if
    /// its event exists, its time has passed and, during a return, it is not later than
    /// finish_timestamp.
    /// </summary>
    private void UpdateEvents()
    {
        for (int i = 0, j = curPage * MAX_VISIBLE; i < MAX_VISIBLE; i++)
        {
            bool isNotDeactCard = j < ExpeditionController.Instance.CurExpeditionEvents.Count;
            
            if (isNotDeactCard)
            {
                isNotDeactCard = ExpeditionController.Instance.CurExpeditionEvents[j].time <= TimeController.ServerTime;
                if (ExpeditionController.Instance.CurExpedition.return_timestamp != 0)
                {
                    isNotDeactCard = isNotDeactCard && ExpeditionController.Instance.CurExpeditionEvents[j].time <= ExpeditionController.Instance.CurExpedition.finish_timestamp;
                }
            }

            if (isNotDeactCard)
            {
                historyCards[i].SetMessageCard(ExpeditionController.Instance.CurExpeditionEvents[j]);
            }
            else
            {
                historyCards[i].Deact();
            }
            j++;
        }
    }

    /// <summary>
    /// units must be non-empty, each slot_id must index curExpeditionUnits, and units of one slot
    /// must be adjacent. Slots [0, 0, 1] give slot 0 counts 1 then 2 and slot 1 count 1; a later
    /// run of the same slot restarts at 1.
    /// </summary>
    private void UpdateUnits()
    {
        ServerResponces.ExpeditionUnit[] users = ExpeditionController.Instance.CurExpedition.units;
        for (int i = 0; i < curExpeditionUnits.Length; i++)
        {
            curExpeditionUnits[i].Deact();
        }

        int step = users[0].slot_id;
        int repeat = 0;
        for (int i = 0; i < users.Length; i++)
        {
            if (users[i].slot_id == step)
            {
                repeat++;
            }
            else
            {
                step = users[i].slot_id;
                repeat = 1;
            }
            // The type bonus is truncated to int, so a summed bonus of 0.5 arrives as 0.
            curExpeditionUnits[step].SetUnitData(users[i].unit_id, repeat, users[i].level,
                (int)GetUnitBonus(BalanceController.Instance.GetUnitType(users[i].unit_id)),
                commandersBonus.expedition_value);
        }
    }

    /// <summary>
    /// Reads the revenue entry at the divided event index; the four resources scale revenueCount by
    /// the scenario value and commander bonus, while experience just adds exp_bonus.
    /// </summary>
    private void UpdateEventRevenue()
    {
        ExpeditionMessageRevenue gifts = ExpeditionController.Instance.EventRevenues[lastEventIndex];
        StaticClasses.ExpeditionRevenue revenue = StaticData.Instance.Get.GetExpeditionRevenue(ExpeditionController.Instance.CurExpedition.revenue_scenario_id);
        coinsVal.text = ConvertResourcesBonuses(gifts.revenueCount, revenue.gold, commandersBonus.gold).ToString();
        gemsVal.text = ConvertResourcesBonuses(gifts.revenueCount, revenue.donate_currency, commandersBonus.crystals).ToString();
        ordersVal.text = ConvertResourcesBonuses(gifts.revenueCount, revenue.magic_dust, commandersBonus.orders).ToString();
        foodVal.text = ConvertResourcesBonuses(gifts.revenueCount, revenue.gems, commandersBonus.food).ToString();
        expVal.text = (gifts.exp + commandersBonus.exp_bonus).ToString();
    }

    /// <summary>
    /// Truncates the base product before applying the bonus: 3 * 2.5 = 7.5 becomes 7, and a 0.1
    /// bonus gives 7.7, shown as 7.
    /// </summary>
    private int ConvertResourcesBonuses(float bonusEventRevenue, float bonusStaticValues, float bonusCommaderValue)
    {
        float bonus2 = (bonusCommaderValue == 0) ? 1 : (1 + bonusCommaderValue);
        return (int)((int)(bonusEventRevenue * bonusStaticValues) * bonus2);
    }

    /// <summary>
    /// Runs from the last slot to the first, so damage is charged to the highest slot first; needs
    /// the maxima UpdateUnits just set.
    /// </summary>
    private void UpdateUnitsHealth()
    {
        UnitCardsIteratorRes iteratorRes = new UnitCardsIteratorRes();
        for (int i = curExpeditionUnits.Length - 1; i >= 0; i--)
        {
            curExpeditionUnits[i].SetHP((int)ExpeditionController.Instance.EventRevenues[lastEventIndex].expeditionValue, ref iteratorRes);
        }
    }

    /// <summary>
    /// The lost state shows the second price label, with a crystal price derived from the
    /// expedition's duration put in place of 'x'.
    /// </summary>
    private void UpdateReturnLabel()
    {
        expeditionLostButton.SetActiveSafe(isExpeditionLost);
        returnPrice[0].gameObject.SetActiveSafe(!isExpeditionLost);
        returnPrice[1].gameObject.SetActiveSafe(isExpeditionLost);

        if (isExpeditionLost)
        {
            returnPrice[1].text = TextController.SymbolReplacer('x', StaticData.Instance.Get.GetExpeditionReturnPrice(ExpeditionController.Instance.CurExpedition.finish_timestamp - ExpeditionController.Instance.CurExpedition.start_timestamp).ToString(), TextController.Instance.getText("Label_Expedition_Donate"));
        }
    }

	/// <summary>
	/// Stops any previous countdown, then starts a new one only while a return is under way.
	/// </summary>
	private void UpdateReturning()
	{
		bool returnActive = ExpeditionController.Instance.CurExpedition.return_timestamp != 0;
		buttonsContainer.SetActiveSafe (!returnActive);
		returningContainer.SetActiveSafe (returnActive);

        if (returningRoutine != null)
        {
            StopCoroutine(returningRoutine);
            returningRoutine = null;
        }
		if (returnActive) {
			returningRoutine = StartCoroutine (ReturningTimer ());
		}
	}

	/// <summary>
	/// Shows the time left until return_timestamp in hours format after a fixed label, and asks
	/// ExpeditionController to check for finished expeditions on each tick.
	/// </summary>
	private void UpdateReturningText()
	{
		string timeText = TimeController.TSToString (TimeController.GetTimeSpan (ExpeditionController.Instance.CurExpedition.return_timestamp - TimeController.ServerTime), TimeController.TimeFormat.HOURS);
		returningContainer.GetComponentInChildren<Text> ().text = MutableString.Start.Add("Экспедиция вернется через: ").Add(timeText).ToString();

        ExpeditionController.Instance.CheckExpeditionsEnd();
	}

	/// <summary>
	/// A null commander list leaves every bonus at zero. Some names differ: food sums gems_bonus,
	/// crystals sums donate_currency_bonus and orders sums magic_point_bonus.
	/// </summary>
	private void UpdateCommadersBonus()
	{
        List<ExpeditionUserCommander> commanders = ExpeditionController.Instance.CurExpeditionCommaders;
		commandersBonus = new CurExpeditionWindow.CommadersBonus ();
        if (commanders == null)
            return;

        for (int i = 0; i < commanders.Count; i++)
        {
            StaticClasses.ExpeditionCommander com = StaticData.Instance.Get.GetExpeditionCommander(commanders[i].commanderID);
			commandersBonus.gold += com.gold_bonus;
            commandersBonus.food += com.gems_bonus;
			commandersBonus.crystals += com.donate_currency_bonus;
            commandersBonus.orders += com.magic_point_bonus;
			commandersBonus.exp_bonus += com.exp_bonus;
			commandersBonus.expedition_exp_bonus += com.expedition_exp_bonus;
			commandersBonus.backTime += com.come_back_bonus;
			commandersBonus.expedition_value += com.expedition_value_bonus;
			commandersBonus.infantry += com.infantry_bonus;
			commandersBonus.shooter += com.shooter_bonus;
			commandersBonus.cavalery += com.cavalery_bonus;
        }
	}
#endregion


#region BUTTONS_PRESS
    /// <summary>
    /// curPage is not clamped here; its bounds come from which page cards UpdatePrevNextCards
    /// enables. Moving forward (1) scrolls to the top, back (-1) to the bottom.
    /// </summary>
    public void ChangePage(int direction)
    {
        curPage += direction;
        UpdateEvents();
        UpdatePrevNextCards();
        scroll.velocity = Vector2.zero;
        scroll.verticalNormalizedPosition = Mathf.Clamp01(direction);
    }

    public void Abandon()
    {
        //drop expedition
        ServerController.Instance.ExpeditionAction(ExpeditionController.Instance.CurExpedition.id, "expedition_abandon");
    }

    /// <summary>
    /// A lost expedition returns only for crystals, priced from its duration, and without enough of
    /// them no request is sent; otherwise the plain return action is sent.
    /// </summary>
    public void ExpeditionReturn()
    {
        if (isExpeditionLost && !Interface.Instance.HasEnoughRes(StaticData.Instance.Get.GetExpeditionReturnPrice(ExpeditionController.Instance.CurExpedition.finish_timestamp - ExpeditionController.Instance.CurExpedition.start_timestamp), ResourceType.Crystals))
		{
			return;
		}

        ServerController.Instance.ExpeditionAction(ExpeditionController.Instance.CurExpedition.id, isExpeditionLost ? "expedition_returndonate" : "expedition_return");
    }

    /// <summary>
    /// Returns the index of the first event still in the future, treating the list as ordered by
    /// time, or the event count when all have passed, which also sets isExpeditionLost.
    /// </summary>
    int CalcLastEventsStage()
    {
        isExpeditionLost = false;
        for (int i = 0; i < ExpeditionController.Instance.CurExpeditionEvents.Count; i++)
        {
            if (ExpeditionController.Instance.CurExpeditionEvents[i].time > TimeController.ServerTime)
            {
                return i;
            }    
        }
        isExpeditionLost = true;
        return ExpeditionController.Instance.CurExpeditionEvents.Count;
    }

	float GetUnitBonus(int unitType)
	{
		switch (unitType) {
		case 1:
			return(commandersBonus.infantry);
		case 2:
			return(commandersBonus.shooter);
		case 3:
			return(commandersBonus.cavalery);
		default:
			return (0f);
		}
	}
#endregion

#region TIMERS
    private IEnumerator TimeCounter()
    {
        while (true)
        {
            UpdateWindow();
            yield return minute;
        }
    }

	private IEnumerator ReturningTimer()
	{
		while (true)
		{
			UpdateReturningText();
			yield return TimeController.WaitOneSecond;
		}
	}
#endregion
}
