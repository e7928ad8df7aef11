/// <summary>
/// Side of a combatant. Ally is 0; Player is the ally side under its older name (it faces right, as allies do).
/// </summary>
public enum Team
{
    Ally = 0,
    Enemy = 1,
    All = 2,
    Player = Ally
}
