/// <summary>
/// Plain holder of hourly gold and provision income and a citizen count.
/// </summary>
public struct TaxIncome
{
    public int GoldPerHour;
    public int ProvisionPerHour;
    public int Citizens;
}
