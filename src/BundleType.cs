/// <summary>
/// Kind of asset bundle: island maps or quest maps.
/// </summary>
public enum BundleType
{
    Island,
    Quests
}
