/*
 * Applies each wrapped effect in array order to the same caster and target, letting one IEffect
 * slot carry several effects.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class MultipleEffect : IEffect
{
    IEffect[] effects;

    public MultipleEffect(params IEffect[] effects)
    {
        this.effects = effects;
    }

    public void Apply(Entity caster, Entity target)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Apply(caster, target);
        }
    }
}
