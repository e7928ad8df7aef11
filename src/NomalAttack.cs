/// <summary>
/// An IAttack that applies its IEffect directly to the target, skipping any target already marked
/// dead.
/// </summary>
public class NomalAttack : IAttack
{
    public NomalAttack(IEffect effect)
    {
        AttackEffect = effect;
    }
    public IEffect AttackEffect { get; set; }

    public void Attack(Entity attacker, Entity target)
    {
        if(!target.isDead)
            AttackEffect.Apply(attacker, target);
    }
}
