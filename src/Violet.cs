/*
 * Unit whose normal attack damages units inside attackAoeRange; flipping also mirrors aoeRoot so
 * that area turns with the unit.
 */
using UnityEngine;

/// <summary>
/// Violet
/// </summary>
public class Violet : Unit
{
    public Transform aoeRoot;
    public DetectCollider2D attackAoeRange;

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new AoeEffect(new DamageEffect(), attackAoeRange, targetLayer, TargetType.Unit, false));
    }

    public override void FlipX(bool isFlip)
    {
        base.FlipX(isFlip);
        aoeRoot.localScale = (isFlip) ? new Vector2(-1, 1) : new Vector2(1, 1);
    }
}
