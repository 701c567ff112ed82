/*
 * Runs the raid window. OnEnable copies Player.rushInfo into the labels, fills the army cards from
 * the player's units and starts the timer from the search cooldown. RushOpponent.PressNext also
 * calls the static Search. During the cooldown Search checks for crystals and sends a RESEARCH
 * search; after it, it checks for gold and sends a SEARCH. Rating requests go to ServerController,
 * and results come back through OnRushRatingUpdate into UpdateRating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Raid window: the player's raid statistics and army, the search cooldown, the opponent search and the raid leaderboards.
public class RushWindow : MonoBehaviour
{
    public Text TimerLabel;
    public Text SearchCostLabel;
    public Text AttackerRatingLabel;
    public Text DefenderRatingLabel;
    public Text BattlesWonLabel;
    public Text BattlesLooseLabel;
    public Text GoldTotalLabel;
    public Text GoldWeekLabel;
    public RushUserUnitCard[] ArmyCards = new RushUserUnitCard[0];
    public Text[] RatingLines = new Text[0];

    /// <summary>
    /// Starts at 0; OpenRating asks again for the last chosen board, and UpdateRating formats
    /// values by it.
    /// </summary>
    private int ratingType;

    void Awake()
    {
        // Subscribed from Awake to OnDestroy, so rating results arrive even while the window is
        // disabled.
        ServerController.OnRushRatingUpdate += UpdateRating;
    }

    void OnDestroy()
    {
        ServerController.OnRushRatingUpdate -= UpdateRating;
    }

    void OnEnable()
    {
        RushInfo info = Player.rushInfo;
        AttackerRatingLabel.text = info.attackerRating.ToString();
        DefenderRatingLabel.text = info.defenderRating.ToString();
        BattlesWonLabel.text = info.battlesWon.ToString();
        BattlesLooseLabel.text = info.battlesLoose.ToString();
        GoldTotalLabel.text = info.goldTotal.ToString();
        GoldWeekLabel.text = info.goldWeek.ToString();

        RushRes army = new RushRes();
        army.UnitsInfo = RushController.UserUnitToRushUnits(Player.UserUnits);
        RushController.UpdateUnitsCard(army, ref ArmyCards);

        StaticClasses.Rush data = StaticData.Instance.Get.GetRush(Player.Level);
        if (data != null)
            UpdateTimer(Interface.GetTimeSpan(info.lastRushTime + data.condition_time_search - TimeController.ServerTime));
    }

    // Time left until the next free search; while it runs a search costs crystals.
    public void UpdateTimer(TimeSpan timer)
    {
        // Zero or negative time left means the search is free of the cooldown.
        bool cooldown = timer.TotalSeconds > 0;
        TimerLabel.text = cooldown ? timer.Duration().ToString() : TextController.Instance.getText("To_Battle", false);
        if (cooldown)
        {
            SearchCostLabel.text = BalanceController.RUSH_RESEARCH_COST.ToString();
        }
        else
        {
            StaticClasses.Rush data = StaticData.Instance.Get.GetRush(Player.Level);
            SearchCostLabel.text = data != null ? data.condition_gold_search.ToString() : string.Empty;
        }
    }

    public void PressSearch()
    {
        StaticClasses.Rush data = StaticData.Instance.Get.GetRush(Player.Level);
        if (data != null)
            Search(data, data.condition_gold_search);
    }

    // A search: during the cooldown for the crystals of a cooldown reset, after it for the given gold.
    public static void Search(StaticClasses.Rush data, int goldPrice)
    {
        // Same test as the timer. At lastRushTime 1000, cooldown 600 and server time 1600, 1600 >
        // 1600 is false, so gold is charged.
        bool cooldown = Player.rushInfo.lastRushTime + data.condition_time_search > TimeController.ServerTime;
        if (cooldown)
        {
            // Without enough of the resource, no search request is sent.
            if (Interface.Instance.HasEnoughRes(BalanceController.RUSH_RESEARCH_COST, ResourceType.Crystals))
                ServerController.Instance.SearchRushOpponent(ServerController.RushSearchType.RESEARCH);
        }
        else if (Interface.Instance.HasEnoughRes(goldPrice, ResourceType.Gold))
        {
            ServerController.Instance.SearchRushOpponent(ServerController.RushSearchType.SEARCH);
        }
    }

    public void PressHistory()
    {
        Interface.Instance.RushHistoryWindowState(true);
    }

    public void OpenRating()
    {
        Interface.Instance.RushRatingWindowState(true);
        ServerController.Instance.RushRating(ratingType);
    }

    // 0 = gold this week, 1 = gold in total, 2 = attacker rating.
    public void PressRating(int type)
    {
        ratingType = type;
        ServerController.Instance.RushRating(type);
    }

    void UpdateRating(RushRatingUser[] users)
    {
        for (int i = 0; i < RatingLines.Length; i++)
        {
            if (users != null && i < users.Length)
            {
                // A line reads like "1. name  value"; lines beyond the users returned, or all
                // lines for null, are hidden.
                RatingLines[i].text = (i + 1) + ". " + users[i].name + "  " + users[i].GetValue(ratingType);
                RatingLines[i].gameObject.SetActive(true);
            }
            else
            {
                RatingLines[i].gameObject.SetActive(false);
            }
        }
    }

    public void Close()
    {
        Interface.Instance.RushWindowState(false);
    }
}
