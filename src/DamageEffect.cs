/*
 * Resolves one hit from a caster on a target and shows the outcome as pooled floating combat text.
 * The first Apply rolls damage from the caster's attack stat and adds the flat and percent
 * bonuses. It then decides between an invincible hit, a miss, a critical hit and a normal hit.
 * Only normal and critical hits reduce health, spawn the caster's hit effect and play the hit
 * animation. The second Apply deals a fixed amount with none of these checks.
 */
using UnityEngine;

public class DamageEffect : IEffect
{
    public float damageBounsPersent = 1f;
    public int damageBounsPoint = 0;
    public bool canCrit = true;
    public bool hitAnim = true;
    public void Apply(Entity caster, Entity target)
    {
        DamageType damageType = DamageType.Damage;
        int damageAmount = 0;

        if (target.isDead) return;
        if(caster != null)
        {
            // The roll is attack ±10%, truncated to an int, so attack 100 rolls 90 to 110; without
            // a caster the hit starts at 0 and only the flat bonus counts.
            damageAmount = (int)(caster.statList.stats[StatType.AttackDamage].FinalValue * Random.Range(0.9f, 1.1f));
        }
        damageAmount += damageBounsPoint;
        // The percent bonus scales the sum after the flat bonus: 100 + 10 at 1.5 gives 165, and a
        // crit then doubles that to 330.
        damageAmount = (int)(damageAmount * damageBounsPersent);
        // Invincibility is tested before dodge, so an invincible target never registers a miss.
        if (target.effectStateList[EffectStateType.Invincible].InEffect)
        {
            damageType = DamageType.Invincible;
        }
        else if (Random.value < target.statList.stats[StatType.Dodge].FinalValue)
        {
            damageType = DamageType.Miss;
        }

        // A crit can only upgrade an ordinary hit, so misses and invincible hits never crit, and
        // hits without a caster never crit.
        if (caster != null && canCrit && damageType == DamageType.Damage && Random.value < caster.statList.stats[StatType.Critical].FinalValue)
        {
            damageAmount *= 2;
            damageType = DamageType.Crit;
        }

        if (damageType == DamageType.Damage || damageType == DamageType.Crit)
        {
            target.OnDamage(damageAmount);
            if (caster != null)
            {
                if (!string.IsNullOrEmpty(caster.attackEffect))
                {
                    GameObject hitEffect = PoolManager.SpawnObject(caster.attackEffect, target.hitBox.RandomHitPos, Quaternion.identity);
                    Vector3 tmp = hitEffect.transform.position;
                    hitEffect.transform.position = new Vector3(tmp.x, tmp.y, target.myTr.position.z - 0.1f); // 임시 : 무조건 타격위치보다 앞에 재생되도록 설정
                }
            }
            if (hitAnim)
                target.OnHitAnim();
        }

        // Text is spawned for every outcome, including misses and invincible hits, and it shows
        // the rolled amount with the outcome type.
        GameObject obj = Singleton<PoolManager>.Instance.spawnObject("CombatTextNew", target.hpDisplayPos.position, Quaternion.identity);
        CombatText combatText = ComponentPool.Instance.TryGetComponent<CombatText>(obj);
        combatText.transform.position = target.hpDisplayPos.position;
        combatText.SetText(damageAmount, damageType);
    }

    /// <summary>
    /// Deals exactly the given damage, skipping the dead check, dodge, invincibility, crit, hit
    /// effect and hit animation.
    /// </summary>
    public void Apply(int damage, Entity target)
    {
        target.OnDamage(damage);
        GameObject obj = Singleton<PoolManager>.Instance.spawnObject("CombatTextNew", target.hpDisplayPos.position, Quaternion.identity);
        CombatText combatText = ComponentPool.Instance.TryGetComponent<CombatText>(obj);
        combatText.transform.position = target.hpDisplayPos.position;
        combatText.SetText(damage, DamageType.Damage);
    }
}
