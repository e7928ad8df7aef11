/*
 * Heals a living target by a fixed amount and shows the result as Heal-type combat text, ignoring
 * the caster. A dead target gets neither healing nor text.
 */
using UnityEngine;

public class HealEffect : IEffect
{
    string particle;
    public int healAmount;
    
    public HealEffect()
    {
        this.particle = null;
        this.healAmount = 0;
    }
    /// <summary>
    /// A null particle name falls back to "Heal1", while the parameterless constructor leaves it
    /// null with 0 healing.
    /// </summary>
    public HealEffect(string particle,int amount)
    {
        if (particle != null)
            this.particle = particle;
        else
            this.particle = "Heal1";
        healAmount = amount;
    }

    public void Apply(Entity caster, Entity target)
    {
        DamageType damageType = DamageType.Heal;

        if (target.isDead) return;

        target.OnHeal(healAmount);
        GameObject obj = PoolManager.SpawnObject("CombatTextNew", target.hpDisplayPos.position, Quaternion.identity);
        ComponentPool.Instance.TryGetComponent<CombatText>(obj).SetText(healAmount, damageType);
    }
}
