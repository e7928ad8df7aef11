/*
 * Unit with a plain damaging attack and one single-target heal skill. ReadySkill briefly widens
 * the shared detectCollider to healRange and collects allies. It then restores the ellipse to the
 * attack range and stores the first other allied Unit below full health as healTarget.
 * SpecialAction later heals that stored target if it is still alive, plays the heal sound and
 * effects, and records mission data. SetStat scales healRatio from a 0.2 base by 10 percent per
 * level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Eva
/// </summary>
public class Eva : Unit
{
    private int healAmount;
    private float healRatio;
    private float baseHealRatio;
    private List<Entity> healTargets;
    private Unit healTarget;
    private HealEffect healEffect;
    private float healRange;
    protected override void OtherInit()
    {
        base.OtherInit();
        healRange = 20f;
        healAmount = 200;
        baseHealRatio = 0.2f;
        attack = new NomalAttack(new DamageEffect());
        // Starts with a flat 200 heal, which SpecialAction replaces with a ratio-based amount
        // before applying.
        healEffect = new HealEffect(null, healAmount);
        skillData = new SkillData[1];
        skillData[0] = new SkillData(5f, "battle_skill");
    }

    public override void SetStat()
    {
        base.SetStat();
        float temp = this.baseHealRatio;
        // For example, level 1 gives 0.2 × 1.1 = 0.22.
        for (int i = 0; i < entityLevel; i++)
        {
            temp += temp * 0.1f;
        }
        healRatio = temp;
    }

    protected override bool ReadySkill()
    {
        if (base.ReadySkill())
        {
            healTargets = null;
            // The ellipse is widened to 20 only for this query and is reset to MaxAttackRange
            // before any return, so normal detection does not stay at heal range.
            detectCollider.SetEllipse(healRange);
            bool check = CombatUtils.OverlapCollider(detectCollider.Collider, GetTargetLayer(Team.Ally, true), out healTargets);
            detectCollider.SetEllipse(statList.stats[StatType.MaxAttackRange].FinalValue);
            if (check)
            {
                for (int count = healTargets.Count, j = 0; j < count; j++)
                {
                    if (healTargets[j] != this)
                    {
                        if (healTargets[j] is Unit && healTargets[j].HealthPointRatio < 1)
                        {
                            // The first match wins, and healTarget stays set for SpecialAction,
                            // which runs later.
                            this.healTarget = healTargets[j] as Unit;
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    protected override void SpecialAction()
    {
        base.SpecialAction();
        if (!string.IsNullOrEmpty(healSound))
        {
            SoundManager.Instance.EffectSoundPlay(healSound);
        }
        if (healTargets != null)
        {
            // The target may have died between the readiness check and the action; if so, nothing
            // is healed or recorded.
            if (!healTarget.isDead)
            {
                healEffect.healAmount = healTarget.GetHealthRatio(healRatio);
                GameObject healVfxUp;
                if (healTarget.isFly)
                {
                    healVfxUp = PoolManager.SpawnObject("HealBuffUp", healTarget.hitBox.BottomPivot, Quaternion.identity);
                }
                else
                {
                    healVfxUp = PoolManager.SpawnObject("HealBuffUp", healTarget.hitBox.Pivot, Quaternion.identity);
                }
                GameObject healVfxFloor = PoolManager.SpawnObject("HealBuffFloor", healTarget.hitBox.Pivot, Quaternion.identity);
                healVfxUp.transform.SetParent(healTarget.myTr);
                healVfxFloor.transform.SetParent(healTarget.transform);
                healEffect.healAmount = healTarget.GetHealthRatio(healRatio);
                healEffect.Apply(this, healTarget);
                BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
            }
        }
    }

    private static string healSound = "eva_skill";
}
