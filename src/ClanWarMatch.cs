/// <summary>
/// Result of a match between two clans: their ids, scores, countries and names, plus a timestamp,
/// with the score readable from either clan's side.
/// </summary>
public class ClanWarMatch
{
    public int ID;
    public int Clan1ID;
    public int Clan2ID;
    public int Clan1Score;
    public int Clan2Score;
    public int clan1Country;
    public int clan2Country;
    public string clan1Name;
    public string clan2Name;
    public int timestamp;

    // Scores seen from the given clan: its own first, the opponent's second.
    public int[] GetScoresInt(int clanID)
    {
        // A clan that is in neither slot, or in both, gets Clan1's score first.
        if (clanID == Clan2ID && clanID != Clan1ID)
        {
            return new int[] { Clan2Score, Clan1Score };
        }
        return new int[] { Clan1Score, Clan2Score };
    }

    public string GetScores(int clanID)
    {
        int[] scores = GetScoresInt(clanID);
        // For example, with Clan1Score 3 and Clan2Score 5, asking with Clan2ID gives "5:3".
        return scores[0] + ":" + scores[1];
    }
}
