/*
 * Unit whose attack fires an IceMissile projectile from firePos that damages the target and adds a
 * SlowDebuff to it.
 */
using UnityEngine;

/// <summary>
/// Alice
/// </summary>
public class Alice : Unit
{
    public Transform firePos;

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new ProjectileAttack("IceMissile", new MultipleEffect(new DamageEffect(), new AddBuffEffect(new SlowDebuff(5f, 0.75f))));
        ((ProjectileAttack)attack).SetFirePos(firePos);
    }
}
