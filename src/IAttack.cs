/// <summary>
/// A combatant's normal attack, carrying the effect it applies.
/// </summary>
public interface IAttack
{
    IEffect AttackEffect { get; set; }

    void Attack(Entity attacker, Entity target);
}
