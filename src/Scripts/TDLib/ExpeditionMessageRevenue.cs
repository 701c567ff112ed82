/// <summary>
/// Running totals of experience, expedition value and revenue after an event.
/// </summary>
public class ExpeditionMessageRevenue
{
    public float exp;
    public float expeditionValue;
    public float revenueCount;
}
