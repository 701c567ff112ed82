// Wait comes first: a new squad waits for the battle to start before it moves.
public enum SquadState
{
    Wait,
    Move,
    Fight,
    Idle,
    Ready
}
