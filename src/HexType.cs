// Digger tile kinds that block a path. None of them is a world-map hex type (0-13), so every world-map hex is passable.
public enum HexType
{
    /// <summary>
    /// Starts at 100, which keeps these apart from world-map types; the rest follow as 101 to 115.
    /// </summary>
    Crater = 100,
    BronzeMine,
    SilverMine,
    GoldMine,
    EnergyMine,
    BronzeFactory,
    SilverFactory,
    GoldFactory,
    EnergyFactory,
    UnitsFactory,
    Base,
    Defense_1,
    Defense_2,
    Defense_3,
    Defense_4,
    Defense_5
}
