// State of an expedition history card; the value indexes ExpeditionHistoryCard.states.
public enum ExpeditionHistoryCardState
{
    MESSAGE,
    PREV,
    NEXT,
    FINISH
}
