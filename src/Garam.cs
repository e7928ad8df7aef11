/*
 * Unit whose normal attack damages units inside attackAoeRange; flipping also mirrors aoeRangeRoot
 * so that area turns with the unit.
 */
using UnityEngine;

/// <summary>
/// Garam
/// </summary>
public class Garam : Unit
{
    public DetectCollider2D attackAoeRange;
    public Transform aoeRangeRoot;

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new AoeEffect(new DamageEffect(), attackAoeRange, targetLayer, TargetType.Unit, false));
    }

    public override void FlipX(bool isFlip)
    {
        base.FlipX(isFlip);
        aoeRangeRoot.localScale = (isFlip) ? new Vector2(-1, 1) : new Vector2(1, 1);
    }
}
