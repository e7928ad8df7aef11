/*
 * Unit that fires DarleneProjectile from projectilePos and has a single skill, built from 5f and
 * battle_skill, that heals allied Units inside aoeHealDetect. ReadySkill allows the skill only
 * when the base check passes and some other allied Unit there is below full health. SpecialAction
 * then plays the particles, records mission data and heals each Unit found, Darlene included. Each
 * heal is sized from healRatio, which SetStat grows from a 0.15 base with entityLevel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Darlene
/// </summary>
public class Darlene : Unit
{
    public ParticleSystem aoeHealPs;
    public DetectCollider2D aoeHealDetect;
    public Transform projectilePos;

    private HealEffect healEffect;
    private List<Entity> healTargets;
    private int healAmount;
    private float healRatio;
    private float baseHealRatio;

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new ProjectileAttack("DarleneProjectile", new DamageEffect());
        healEffect = new HealEffect();
        ((ProjectileAttack)attack).SetFirePos(projectilePos);
        skillData = new SkillData[1];
        skillData[0] = new SkillData(5f, "battle_skill");

        baseHealRatio = 0.15f;
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void SetStat()
    {
        base.SetStat();
        // Compounds the base by 10 percent per level; level 2 gives 0.15 × 1.1 × 1.1 = 0.1815.
        float temp = this.baseHealRatio;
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
            if (CombatUtils.OverlapCollider(aoeHealDetect.Collider, GetTargetLayer(Team.Ally, true), out healTargets))
            {
                for (int i = healTargets.Count, j = 0; j < i; j++)
                {
                    // Darlene herself is skipped, so if she alone is hurt among full-health
                    // allies, the skill stays unready.
                    if (healTargets[j] != this)
                    {
                        if (healTargets[j] is Unit && healTargets[j].HealthPointRatio < 1)
                        {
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
        aoeHealPs.Play();
        BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
        if (CombatUtils.OverlapCollider(aoeHealDetect.Collider, GetTargetLayer(Team.Ally, true), out healTargets))
        {
            for (int i = healTargets.Count, j = 0; j < i; j++)
            {
                if (healTargets[j] is Unit)
                {
                    // The amount is worked out per target, so healRatio is applied to each ally's
                    // own health through GetHealthRatio.
                    healEffect.healAmount = healTargets[j].GetHealthRatio(healRatio);
                    GameObject healVfxUp;
                    // Flying units get the rising effect at the hitbox bottom pivot instead of the
                    // main pivot.
                    if (((Unit)healTargets[j]).isFly)
                    {
                        healVfxUp = PoolManager.SpawnObject("HealBuffUp", healTargets[j].hitBox.BottomPivot, Quaternion.identity);
                    }
                    else
                    {
                        healVfxUp = PoolManager.SpawnObject("HealBuffUp", healTargets[j].hitBox.Pivot, Quaternion.identity);
                    }
                    GameObject healVfxFloor = PoolManager.SpawnObject("HealBuffFloor", healTargets[j].hitBox.Pivot, Quaternion.identity);
                    // Both effects are parented to the target so they move with it.
                    healVfxFloor.transform.SetParent(healTargets[j].transform);
                    healVfxUp.transform.SetParent(healTargets[j].myTr);
                    // Applied with no source entity.
                    healEffect.Apply(null, healTargets[j]);
                }
            }
        }
    }
}
