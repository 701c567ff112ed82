/// <summary>
/// Building type ids as integer constants. The numbers are sparse (there is no 4 and no 14 to 16),
/// so they work as ids but cannot index a dense array.
/// </summary>
public static class BuildingTypes
{
    public const int TOWNHALL = 1;
    public const int SWORDSMEN_BUILDING = 2;
    public const int HOUSES = 3;
    public const int EMBASSY = 5;
    public const int IPODROM = 6;
    public const int ARCHER_BUILDING = 7;
    public const int ARTILERY = 8;
    public const int ACADEMY = 9;
    public const int WAR_OFFICE = 10;
    public const int ALCHEMIST_LAB = 11;
    public const int BUILDING_CITY = 12;
    public const int TREASURY = 13;
    public const int WINDMILL = 17;
}
