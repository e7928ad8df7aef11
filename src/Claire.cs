/*
 * Unit that fires a ClaireProjectile from attackPos, and the projectile's effect is an AoeEffect
 * that damages units detected by aoeCollider.
 */
using UnityEngine;

/// <summary>
/// Claire
/// </summary>
public class Claire : Unit
{
    public Transform attackPos;
    public DetectCollider2D aoeCollider;

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new ProjectileAttack("ClaireProjectile", new AoeEffect(new DamageEffect(), aoeCollider, targetLayer, TargetType.Unit, true));
        ((ProjectileAttack)attack).SetFirePos(attackPos);
    }
}
