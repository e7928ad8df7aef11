/// <summary>
/// State of a combatant's state machine; Idle is the first, so a new entity starts idle.
/// </summary>
public enum StateType
{
    Idle,
    Move,
    Attack,
    Hit,
    Dead,
    Special,
    Stop,
    Drag
}
