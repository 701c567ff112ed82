// State of an expedition unit or commander slot; the value indexes ExpeditionController.bgSprites.
public enum ExpeditionSlotState
{
    ADD,
    UNIT,
    DELETE,
    CLOSED,
    BUSY,
    DIED
}
