/*
 * Holds the active buffs of one entity. AddBuff applies and stores a clone only when no held buff
 * EqualsBuff the incoming one, so one template can be handed to many entities. UpdateBuff ticks
 * each held buff. Buffs take themselves out through RemoveBuff, which clears the OnBuff flag once
 * the list is empty.
 */
using System;
using System.Collections.Generic;

public class Buffs
{
    List<Buff> buffs;
    Entity entity;

    bool onBuff;
    public bool OnBuff { get { return onBuff; } }

    public Buffs(Entity entity)
    {
        this.buffs = new List<Buff>();
        this.entity = entity;
        this.onBuff = false;
    }

    public void AddBuff(Buff buff)
    {
        if (!buffs.Exists(x => x.EqualsBuff(buff)))
        {
            Buff cBuff = buff.Clone();
            cBuff.BuffApply(entity);
            buffs.Add(cBuff);
            if (!onBuff)
            {
                onBuff = true;
            }
        }
    }

    public void UpdateBuff()
    {
        for(int i =0; i < buffs.Count; i++)
        {
            buffs[i].BuffUpdate(entity);
        }
    }

    public void RemoveBuff(Buff buff)
    {
        if (!buffs.Remove(buff))
        {
            // When the exact instance is not held, this falls back to the first buff of the same
            // runtime type; if there is none, Find yields null and nothing is removed.
            buffs.Remove(buffs.Find(x => x.GetType() == buff.GetType()));
        }
        if (buffs.Count <= 0)
        {
            onBuff = false;
        }
    }
    public void RemoveAllBuff()
    {
        // The loop walks backward because each BuffRemove calls back into RemoveBuff and shrinks
        // the list, and reverse order keeps the lower indices valid.
        for(int i = buffs.Count - 1; i >= 0; i--)
        {
            buffs[i].BuffRemove(entity);
        }
    }
}
