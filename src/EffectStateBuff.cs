/*
 * Implements a timed buff that raises the stateCount of one or more effectStateList entries while
 * active and lowers them again on removal. It also shows an optional pooled effect parented to the
 * entity's transform. One constructor takes an array of state indices, which it copies; the other
 * takes a single index. Clone and EqualsBuff let Buffs treat two buffs as the same when duration,
 * index sequence and effect name all match.
 */
using System;
using UnityEngine;

public class EffectStateBuff : Buff
{
    string effectString;
    GameObject effectObject;
    int[] effectStateTypes;

    public EffectStateBuff(float duration,string effectString, int[] effectStateTypes) : base(duration)
    {
        this.effectString = effectString;
        this.effectStateTypes = effectStateTypes;
        // A private copy is kept, so later changes to the caller's array do not alter this buff's
        // indices.
        this.effectStateTypes = new int[effectStateTypes.Length];
        Array.Copy(effectStateTypes, this.effectStateTypes, effectStateTypes.Length);
    }

    public EffectStateBuff(float duration, string effectString, int effectStateTypes) : base(duration)
    {
        this.effectString = effectString;
        this.effectStateTypes = new int[1];
        this.effectStateTypes[0] = effectStateTypes;
    }


    public override void BuffApply(Entity entity)
    {
        base.BuffApply(entity);
        int effectStateCount = effectStateTypes.Length;
        for (int i = 0; i < effectStateCount; i++)
        {
            // A counter rather than a flag lets overlapping sources of the same state stack, so
            // each increment here needs the matching decrement in BuffRemove. Every index must lie
            // within effectStateList.
            entity.effectStateList[effectStateTypes[i]].stateCount++;
        }

        if (!String.IsNullOrEmpty(effectString))
        {
            effectObject = PoolManager.SpawnObject(effectString, entity.myTr.position, Quaternion.identity);
            effectObject.transform.SetParent(entity.myTr);
        }
    }

    public override void BuffRemove(Entity entity)
    {
        base.BuffRemove(entity);
        int effectStateCount = effectStateTypes.Length;
        for (int i = 0; i < effectStateCount; i++)
        {
            entity.effectStateList[effectStateTypes[i]].stateCount--;
        }
        PoolManager.ReleaseObject(effectObject);
    }

    public override Buff Clone()
    {
        // The constructor copies the array again, so clones never share an index array with the
        // template.
        EffectStateBuff newBuff = new EffectStateBuff(baseDuration, effectString, effectStateTypes);
        return newBuff;
    }

    public override bool EqualsBuff(Buff otherBuff)
    {
        if (!(otherBuff is EffectStateBuff))
        {
            return false;
        }
        EffectStateBuff o = otherBuff as EffectStateBuff;

        if (base.EqualsBuff(otherBuff) && effectStateTypes.Length == o.effectStateTypes.Length)
        {
            // The comparison is position by position, so {1,2} and {2,1} count as different buffs.
            for (int i = 0; i < effectStateTypes.Length; i++)
            {
                if (effectStateTypes[i] != o.effectStateTypes[i])
                {
                    return false;
                }

            }
            if (String.Equals(effectString, o.effectString)) 
            {
                return true;
            }

        }

        return false;
    }
}
