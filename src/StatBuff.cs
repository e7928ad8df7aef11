/*
 * A timed buff that adds upValue to the BaseBounusPersent value of one stat and shows a pooled
 * effect one unit above hpDisplayPos, parented to it. Removal releases the effect and subtracts
 * the same value, so apply and remove must pair up. Clone copies every constructor argument using
 * the base duration. EqualsBuff requires matching duration, stat, value type, amount and effect
 * name.
 */
using System;
using UnityEngine;

public class StatBuff : Buff
{
    private int statType;
    private float upValue;
    private int statValueType;
    string effectString;
    GameObject effectObject;

    public StatBuff(float duration, int statType, int statValueType, float upValue, string effectString) : base(duration)
    {
        this.statType = statType;
        this.statValueType = statValueType;
        this.upValue = upValue;
        this.effectString = effectString;
    }


    public override void BuffApply(Entity entity)
    {
        base.BuffApply(entity);

        effectObject = PoolManager.SpawnObject(effectString, entity.hpDisplayPos.position + new Vector3(0, 1, 0), Quaternion.identity);
        effectObject.transform.SetParent(entity.hpDisplayPos);

        // Example: an upValue of 0.65 raises that stat's bonus by 0.65, and removal takes off
        // exactly 0.65.
        entity.statList.stats[statType][StatValueType.BaseBounusPersent] += upValue;
    }

    public override void BuffRemove(Entity entity)
    {
        base.BuffRemove(entity);
        PoolManager.ReleaseObject(effectObject);
        entity.statList.stats[statType][StatValueType.BaseBounusPersent] -= upValue;
    }

    public override Buff Clone()
    {
        StatBuff newBuff = new StatBuff(baseDuration, statType, statValueType, upValue, effectString);
        return newBuff;
    }

    public override bool EqualsBuff(Buff otherBuff)
    {
        if (!(otherBuff is StatBuff))
        {
            return false;
        }
        StatBuff o = otherBuff as StatBuff;

        if (base.EqualsBuff(otherBuff) && statType == o.statType && statValueType == o.statValueType && upValue == o.upValue)
        {
            // Equals is called on this buff's own effectString, so it must be non-null here; a
            // null in the other buff simply gives false.
            if (effectString.Equals(o.effectString))
            {
                return true;
            }

        }
        return false;
    }
}
