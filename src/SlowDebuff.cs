/*
 * A timed debuff that lowers an entity's MoveSpeed BaseBounusPersent value by slowRatio while
 * active and shows two pooled effects parented to the entity. Removal adds the same ratio back,
 * then hides and releases the effects. TargetCheck limits it to Units, and Clone and EqualsBuff
 * work on duration and ratio.
 */
using UnityEngine;

public class SlowDebuff : Buff
{
    float slowRatio;
    GameObject slowEffectUp;
    GameObject slowEffectFloor;
    public SlowDebuff(float duration, float slowRatio) : base(duration)
    {
        // Clamping keeps the ratio within 0 to 1, so an input of 1.5 becomes 1. The amount
        // subtracted on apply is exactly the amount added back on removal.
        this.slowRatio = Mathf.Clamp(slowRatio, 0f, 1f);
    }

    public override void BuffApply(Entity entity)
    {
        base.BuffApply(entity);
        slowEffectUp = PoolManager.SpawnObject("SlowEffectUp", entity.hitBox.Pivot, Quaternion.identity);
        slowEffectFloor = PoolManager.SpawnObject("SlowEffectFloor", entity.hitBox.Pivot, Quaternion.identity);
        slowEffectUp.transform.SetParent(entity.myTr);
        slowEffectFloor.transform.SetParent(entity.myTr);
        entity.statList.stats[StatType.MoveSpeed][StatValueType.BaseBounusPersent] -= slowRatio;
    }

    public override void BuffRemove(Entity entity)
    {
        base.BuffRemove(entity);
        entity.statList.stats[StatType.MoveSpeed][StatValueType.BaseBounusPersent] += slowRatio;
        // The effects are deactivated before release, so they vanish at once.
        slowEffectUp.SetActive(false);
        slowEffectFloor.SetActive(false);
        PoolManager.ReleaseObject(slowEffectUp);
        PoolManager.ReleaseObject(slowEffectFloor);
    }

    public override bool TargetCheck(Entity entity)
    {
        if (entity is Unit)
            return true;
        return false;
    }

    public override Buff Clone()
    {
        SlowDebuff newBuff = new SlowDebuff(baseDuration, slowRatio);
        return newBuff;
    }

    public override bool EqualsBuff(Buff otherBuff)
    {
        if (!(otherBuff is SlowDebuff))
        {
            return false;
        }
        SlowDebuff o = otherBuff as SlowDebuff;

        // Ratios are compared with exact float equality, so 0.3 and 0.30001 are treated as
        // different slows.
        if (base.EqualsBuff(otherBuff) && slowRatio == o.slowRatio)
        {
            return true;
        }

        return false;
    }
}
