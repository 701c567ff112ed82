/*
 * Plays one of two roles, chosen by SearchResult. As the search window it listens to OnRushSearch
 * while enabled and draws OnlineBuffer.CurrentEnemy with RushController's gold and reputation
 * values. As a history card, SetCard fills it from a RushRes that PressRevenge uses later.
 * PressAttack starts a raid battle, or finishes it at once as an auto victory when the enemy has
 * no units.
 */
using UnityEngine;
using UnityEngine.UI;

// A raid opponent: a card of the raid history (SetCard, revenge), or, with SearchResult set,
// the window of the opponent just found (attack, next opponent).
public class RushOpponent : MonoBehaviour
{
    public bool SearchResult;

    public Text NameLabel;
    public Text LevelLabel;
    public Text GoldLabel;
    public Text ResultLabel;
    public Image StateIcon;
    public Image Background;
    public GameObject RevengeButton;
    public RushUserUnitCard[] UnitCards = new RushUserUnitCard[0];
    // Attacker rating for 0, 1, 2 and 3 stars.
    public Text[] ReputationLabels = new Text[0];

    /// <summary>
    /// Set by SetCard and cleared by Deactivate.
    /// </summary>
    private RushRes rushRes;

    void OnEnable()
    {
        if (SearchResult)
        {
            ServerController.OnRushSearch += ShowOpponent;
            // Drawn at once as well, so the current enemy shows without waiting for the next
            // search event.
            ShowOpponent();
        }
    }

    void OnDisable()
    {
        if (SearchResult)
            ServerController.OnRushSearch -= ShowOpponent;
    }

    void ShowOpponent()
    {
        UserProfile enemy = OnlineBuffer.Instance.CurrentEnemy;
        // With no enemy yet, the labels keep their previous text.
        if (enemy == null) return;
        NameLabel.text = enemy.GetName();
        LevelLabel.text = enemy.Level.ToString();
        GoldLabel.text = RushController.Instance.rushGolddMax.ToString();
        int[] reputation = RushController.Instance.rushReputation;
        // Bounded by both lengths; labels without a value keep their old text.
        for (int i = 0; i < ReputationLabels.Length && i < reputation.Length; i++)
            ReputationLabels[i].text = reputation[i].ToString();
        RushRes army = new RushRes();
        army.UnitsInfo = RushController.UserUnitToRushUnits(enemy.UserUnits);
        RushController.UpdateUnitsCard(army, ref UnitCards);
    }

    public void SetCard(RushRes res)
    {
        rushRes = res;
        RushController rc = RushController.Instance;
        NameLabel.text = res.opponent_name;
        LevelLabel.text = res.opponent_level.ToString();
        GoldLabel.text = res.gold.ToString();
        ResultLabel.text = TextController.Instance.getText(RushController.GetLabelByState(res.State), false);
        StateIcon.sprite = rc.GetRushIco(res.State);
        // Icon size index 0 is for attacks, 1 for defences; the size and colour lookups are
        // skipped when the arrays are missing or too short.
        int iconIndex = res.IsAttack ? 0 : 1;
        if (rc.rushIcoRect != null && iconIndex < rc.rushIcoRect.Length)
            StateIcon.rectTransform.sizeDelta = rc.rushIcoRect[iconIndex];
        // CardColors is indexed in RushState order: WIN, LOOSE, DEFENDED, REVENGE.
        if (rc.CardColors != null && (int)res.State < rc.CardColors.Length)
            Background.color = rc.CardColors[(int)res.State];
        RevengeButton.SetActive(res.State == RushState.REVENGE);
        RushController.UpdateUnitsCard(res, ref UnitCards);
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        rushRes = null;
        gameObject.SetActive(false);
    }

    public void PressRevenge()
    {
        // Ignores presses on a cleared card or a card that is not a revenge.
        if (rushRes == null || rushRes.State != RushState.REVENGE) return;
        Interface.Instance.RushHistoryWindowState(false);
        ServerController.Instance.SearchRushOpponent(ServerController.RushSearchType.REVENGE, rushRes.OpponentID);
    }

    public void PressAttack()
    {
        Interface.Instance.RushOpponentWindowState(false);
        Interface.Instance.RushWindowState(false);
        // The battle type is set before either ToBattle or FinishBattle runs.
        MainController.CurrentBattleType = BattleType.Raid;
        if (OnlineBuffer.Instance.CurrentEnemy.GetUnitsCount() > 0)
        {
            MainController.AutoVictory = false;
            MainController.Instance.ToBattle();
        }
        else
        {
            MainController.AutoVictory = true;
            // With an empty enemy army no battle is loaded; the raid ends at once with AutoVictory
            // set.
            MainController.Instance.FinishBattle(1);
        }
    }

    // Another opponent: during the search cooldown for crystals, after it for condition_gold_change gold.
    public void PressNext()
    {
        StaticClasses.Rush data = StaticData.Instance.Get.GetRush(Player.Level);
        if (data != null)
            RushWindow.Search(data, data.condition_gold_change);
    }

    public void Close()
    {
        Interface.Instance.RushOpponentWindowState(false);
    }
}
