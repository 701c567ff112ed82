/*
 * Holds the player's raid counters and a merged raid history. CashAttacker snapshots
 * attackerRating so that AttackerGrowth later returns the gain. SetRushList rebuilds rush from the
 * server's attacks and defends.
 */
using System.Collections.Generic;

// The player's raid statistics (from user_model) and raid history.
public class RushInfo
{
    public int attackerRating;
    public int defenderRating;
    public int battlesWon;
    public int battlesLoose;
    public int goldTotal;
    public int goldWeek;
    public int lastRushTime;
    public int shieldRushTime;

    public List<RushRes> rush = new List<RushRes>();

    /// <summary>
    /// Stays 0 until CashAttacker runs, so AttackerGrowth until then equals the whole rating.
    /// </summary>
    private int cachedAttackerRating;

    // Attacker rating won since the opponent was found.
    public int AttackerGrowth
    {
        get { return attackerRating - cachedAttackerRating; }
    }

    public void CashAttacker()
    {
        cachedAttackerRating = attackerRating;
    }

    // Latest raid first; is_win is the attacker's result.
    public void SetRushList(RushRes[] attacks, RushRes[] defends)
    {
        rush.Clear();
        if (attacks != null)
        {
            foreach (RushRes res in attacks)
            {
                // An attack with is_win 1 is a WIN.
                res.State = res.is_win == 1 ? RushState.WIN : RushState.LOOSE;
                rush.Add(res);
            }
        }
        if (defends != null)
        {
            foreach (RushRes res in defends)
            {
                // A defence with is_win 1 means the attacker won, so it becomes REVENGE.
                res.State = res.is_win == 1 ? RushState.REVENGE : RushState.DEFENDED;
                rush.Add(res);
            }
        }
        // Newest first: timestamps 50 and 80 end up ordered 80, 50.
        rush.Sort((a, b) => b.timestamp.CompareTo(a.timestamp));
    }
}
