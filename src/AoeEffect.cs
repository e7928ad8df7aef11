/*
 * Applies one wrapped effect to every entity that overlaps a detection collider. When
 * followerTarget is set and a target is given, the collider is first moved onto the target, so the
 * area centres on it. Otherwise the collider stays where it was last placed. The overlap is
 * filtered by the caster's target layer, so the caster must not be null, and CombatUtils returns
 * the entities found through the out list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AoeEffect : IEffect
{
    IEffect baseEffect;
    DetectCollider2D detectCollider;
    LayerMask targetLayer;
    TargetType targetType;
    List<Entity> targetEntitys;
    bool followerTarget;
    public AoeEffect(IEffect baseEffect, DetectCollider2D detectCollider, LayerMask targetLayer, TargetType targetType, bool follwerTarget)
    {
        this.baseEffect = baseEffect;
        this.detectCollider = detectCollider;
        this.targetLayer = targetLayer;
        this.targetType = targetType;
        this.followerTarget = follwerTarget;
    }

    public void Apply(Entity caster, Entity target)
    {
        if (target != null && followerTarget)
            detectCollider.transform.position = target.transform.position;

        CombatUtils.OverlapCollider(detectCollider.Collider, caster.targetLayer, out targetEntitys);
        int targetCount = targetEntitys.Count;
       for (int i = 0; i < targetCount; ++i)
        {
            baseEffect.Apply(caster, targetEntitys[i]);
        }
    }
}
