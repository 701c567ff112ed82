/// <summary>
/// Donate currency price for speeding up within a time range.
/// </summary>
public class SpeedUpInfo
{
    public int TimeFrom;
    public int TimeTo;
    public int DonateCurrencyPrice;
}
