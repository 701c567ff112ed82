using System;

/// <summary>
/// A capital building: the player's building (from the server: BuildingID, Level, UpgradeTime …)
/// and, as element of the static data's capital_building, the building type's balance (id, levels, hq_limit …).
/// </summary>
[Serializable]
public class CapitalBuilding
{
    /// <summary>
    /// PascalCase fields hold the player's building, lower-case ones the building type; either half
    /// may stay at defaults.
    /// </summary>
    public int DynamicID;
    public int UserID;
    public int BuildingID;
    public int Level;
    public int UpgradeTime;
    public int PlaceID;
    public int Y;

    public int id;
    public string name;
    public string description;
    public int type;
    public int is_default;
    public StaticClasses.CapitalBuildingLevel[] levels;
    public StaticClasses.HqLimit[] hq_limit;
}
