/// <summary>
/// Resource kinds; numbered from 1 (icon arrays are indexed by value - 1).
/// </summary>
public enum ResourceType
{
    Gold = 1,
    Crystals,
    Provision,
    QuestPoints,
    Exp,
    Units,
    Orders
}
