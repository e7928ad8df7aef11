/// <summary>
/// Kind of number CombatText shows.
/// </summary>
public enum DamageType
{
    Damage,
    Crit,
    Heal,
    Miss,
    Invincible
}
