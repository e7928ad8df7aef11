/*
 * Unit that counts its attacks. Once five have landed and its target is alive, it plays
 * battle_skill and strikes that target with a separate DamageEffect whose damageBounsPersent is 3,
 * then restarts the count. UseSkill lets the ITouchCaster interface set the readiness flag.
 */
using UnityEngine;

/// <summary>
/// Veronica
/// </summary>
public class Veronica : Unit, ITouchCaster
{
    private int attackCount;
    private bool readySkill;
    private static string skillAnim = "battle_skill";
    private static string skillSound = "veronica_skill";
    private DamageEffect skillDamageEffect;
    public void UseSkill()
    {
        readySkill = true;
    }

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new DamageEffect());
        skillDamageEffect = new DamageEffect();
        skillDamageEffect.damageBounsPersent = 3f;
    }

    protected override bool ReadySkill()
    {
        skillActionID = 0;
        readySkill = true;
        if (readySkill && attackCount >= 5)
        {
            if (targetEntity != null && !targetEntity.isDead)
            {
                return true;
            }
        }
        return false;
    }

    protected override void SpecialActionState()
    {
        if (!string.IsNullOrEmpty(skillSound))
        {
            SoundManager.Instance.EffectSoundPlay(skillSound);
        }
        // Plays the skill animation directly rather than through the base state handling.
        skeletonAnim.AnimationState.SetAnimation(0, skillAnim, false);
    }

    protected override void SpecialAction()
    {
        attackCount = 0;
        // Applied straight to the target, with no projectile or area check.
        skillDamageEffect.Apply(this, targetEntity);
        BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
    }

    protected override void Attack()
    {
        base.Attack();
        attackCount++;
    }

}
