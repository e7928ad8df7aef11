/*
 * Adds the given buff to the target, but only when that buff's own target check accepts it.
 */
using UnityEngine;

public class AddBuffEffect : IEffect
{
    private Buff buff;

    public AddBuffEffect(Buff buff)
    {
        this.buff = buff;
    }

    public void Apply(Entity caster, Entity target)
    {
        if (buff.TargetCheck(target))
            target.buffs.AddBuff(buff);
    }

}
