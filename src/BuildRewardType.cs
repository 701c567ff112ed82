/// <summary>
/// Build reward kinds: Crystal, Gold, Exp, Donat, QuestPoints and DustMagic.
/// </summary>
public enum BuildRewardType
{
    Crystal,
    Gold,
    Exp,
    Donat,
    QuestPoints,
    DustMagic
}
