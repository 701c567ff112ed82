/// <summary>
/// Donate-currency and provision amounts of one tournament reward.
/// </summary>
public class LeagueReward
{
    public int donate_currency;
    public int provision;
}
