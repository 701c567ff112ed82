/// <summary>
/// Currency of a city building's price: index into BuildWindow.CurrencySprites.
/// </summary>
public enum ResType
{
    Gold,
    Donate
}
