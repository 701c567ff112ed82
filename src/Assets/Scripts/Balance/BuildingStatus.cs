/// <summary>
/// A building's state: not available, available, or captured.
/// </summary>
public enum BuildingStatus
{
    NotAvaliable,
    Avaliable,
    Captured
}
