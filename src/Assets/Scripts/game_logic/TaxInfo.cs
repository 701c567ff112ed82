/// <summary>
/// Tax coefficient for a range of hours from MinHour to MaxHour.
/// </summary>
public class TaxInfo
{
    public int ID;
    public float Kooficient;
    public int MinHour;
    public int MaxHour;
}
