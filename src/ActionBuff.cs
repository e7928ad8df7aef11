/*
 * Implements a timed buff whose effect comes from two caller-supplied delegates: one runs when the
 * buff is applied and one when it is removed. It can also show an optional pooled effect object,
 * parented to the entity's hpDisplayPos. Clone builds a fresh instance that shares the same
 * delegates. EqualsBuff compares duration, delegates and effect name, so Buffs can refuse a
 * duplicate.
 */
using System;
using UnityEngine;

public class ActionBuff : Buff
{
    System.Action<Entity> applyAction;
    System.Action<Entity> removeAction;

    string effectString;
    GameObject effectObject;

    /// <summary>
    /// Chooses where the effect spawns: true uses the entity's myTr position, false uses a point
    /// one unit above hpDisplayPos.
    /// </summary>
    bool rootEffectPos;

    public ActionBuff(float duration, System.Action<Entity> applyAction, System.Action<Entity> removeAction, string effectString, bool rootEffectPos) : base(duration)
    {
        this.applyAction = applyAction;
        this.removeAction = removeAction;
        this.effectString = effectString;
        this.rootEffectPos = rootEffectPos;  
    }

    public override void BuffApply(Entity entity)
    {
        base.BuffApply(entity);

        applyAction.Invoke(entity);
        if (!String.IsNullOrEmpty(effectString))
        {
            if (rootEffectPos)
            {
                effectObject = PoolManager.SpawnObject(effectString, entity.myTr.position, Quaternion.identity);
            }
            else
            {
                effectObject = PoolManager.SpawnObject(effectString, entity.hpDisplayPos.position + new Vector3(0,1,0), Quaternion.identity);
            }
            
            // Both spawn positions end up parented to hpDisplayPos, so the effect follows the HP
            // display while the buff lasts.
            effectObject.transform.SetParent(entity.hpDisplayPos);
        }
    }

    public override void BuffRemove(Entity entity)
    {
        base.BuffRemove(entity);
        removeAction.Invoke(entity);
        // effectObject is assigned only when effectString is non-empty, so this check skips the
        // release when no effect was spawned.
        if (effectObject != null)
        {
            PoolManager.ReleaseObject(effectObject);
        }

    }

    public override Buff Clone()
    {
        // Passing baseDuration means the copy starts with the full duration, however far the
        // source has counted down.
        ActionBuff newBuff = new ActionBuff(baseDuration, applyAction, removeAction, effectString, rootEffectPos);
        return newBuff;
    }

    public override bool EqualsBuff(Buff otherBuff)
    {
        if (!(otherBuff is ActionBuff))
        {
            return false;
        }

        ActionBuff o = otherBuff as ActionBuff;

        // Delegate equality compares both target and method, so only buffs built from the same
        // method on the same object match here.
        if (base.EqualsBuff(otherBuff) && applyAction == o.applyAction && removeAction == o.removeAction)
        {
            // A null effectString only matches another null effectString.
            if (String.Equals(effectString, o.effectString))
            {
                return true;
            }

        }

        return false;
    }
}
