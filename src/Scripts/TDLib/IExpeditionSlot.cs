// A slot of the new expedition window that takes a unit (with a count) or a commander.
public interface IExpeditionSlot
{
    void SetData(int unitID, int count);
}
