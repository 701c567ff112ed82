/// <summary>
/// A player's commander: its own id, its commander type id and its bonus.
/// </summary>
public class ExpeditionUserCommander
{
    public int userCommanderID;
    public int commanderID;
    public ExpeditionCommanderBonus bonusType;
    public float bonusValue;
}
