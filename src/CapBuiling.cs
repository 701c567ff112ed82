/// <summary>
/// Gives the town hall building type constant the enum name CityHall.
/// </summary>
public enum CapBuiling
{
    CityHall = BuildingTypes.TOWNHALL
}
