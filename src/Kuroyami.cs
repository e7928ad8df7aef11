/*
 * Unit whose skill is a dash. ReadySkill picks a live unit within 15, and the skill opens with
 * battle_skill_start. When that animation completes, Kuroyami moves beside the target at
 * MaxAttackRange and plays battle_skill_end, then attacks. If the target survives the attack
 * animation, Kuroyami enters DeadState with the start animation as its death animation. Otherwise
 * it gains a lasting point of flat damage bonus and idles. During the skill the animation runs at
 * 2.5 speed and the detect object sits on the Ignore layer until MoveState restores its team
 * layer.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Kuroyami
/// </summary>
public class Kuroyami : Unit
{
    private string flashStart = "battle_skill_start";
    private string flashEnd = "battle_skill_end";
    private float flashRange = 15f;
    private int flashBounsDamage = 1;

    private bool useSkill = false;

    private static string[] attackSound = new string[] { "kuroyami_normal1", "kuroyami_normal2" };
    private static string skillSound = "kuroyami_skill1";

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new DamageEffect());
        ((DamageEffect)attack.AttackEffect).canCrit = false;

        skillData = new SkillData[1];
        // ReadySkill does not call the base check, so readiness depends only on the target search.
        skillData[0] = new SkillData(0f, "battle_skill_start");

        canHitAnim = false;
    }

    protected override bool ReadySkill()
    {
        // Writes straight into targetEntity, so the dash target becomes the current target.
        CombatUtils.OverlapCircle(myTr.position, flashRange, out targetEntity, (int)targetLayer, TargetType.Unit);
        return targetEntity != null && !targetEntity.isDead;
    }

    protected override void State_Complete(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name.Equals(deadAnimName))
        {
            Dead();
        }
        else if (trackEntry.Animation.Name.Equals(flashStart))
        {
            if (isDead)
            {
                Dead();
            }

            //타겟이 왼쪽에 있다면
            if (myTr.position.x >= targetEntity.myTr.position.x)
            {
                FlipX(true);
                // Lands at the target's x plus MaxAttackRange; for example, a target at x 10 with
                // range 2 puts Kuroyami at x 12, and y is copied from the target.
                float x = targetEntity.myTr.position.x + statList.stats[StatType.MaxAttackRange].FinalValue;
                float y = targetEntity.myTr.position.y;
                Vector2 pos = new Vector2(x, y);
                myTr.position = pos;
            }
            else
            {
                FlipX(false);
                float x = targetEntity.myTr.position.x - statList.stats[StatType.MaxAttackRange].FinalValue;
                float y = targetEntity.myTr.position.y;
                Vector2 pos = new Vector2(x, y);
                myTr.position = pos;
            }
            // Continues the skill with the end animation, whose completion is handled in the next
            // branch.
            skeletonAnim.AnimationState.SetAnimation(0, flashEnd, false);
        }
        else if (trackEntry.Animation.Name.Equals(flashEnd))
        {
            // The attack follows the dash directly, and the skill is recorded for mission data
            // only once the dash has ended.
            ChangeState(StateType.Attack);
            BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
        }
        else if (trackEntry.Animation.Name.Equals(attackAnimName))
        {
            if (targetEntity.isDead == false)
            {
                // Makes the dash start animation the death animation, so when it completes the
                // first branch matches and calls Dead.
                deadAnimName = flashStart;
                DeadState();
            }
            else
            {
                // 플래시 데미지 보너스 부여
                ((DamageEffect)attack.AttackEffect).damageBounsPoint += flashBounsDamage;
                // The bonus is added to damageBounsPoint and not reset here, so it stacks with
                // each dash whose target dies.
                ChangeState(StateType.Idle);
            }
            // Restores normal speed after the skill's 2.5 multiplier.
            skeletonAnim.timeScale = 1f;
        }
    }

    protected override void AttackState()
    {
        // Integer Random.Range excludes 2, so i is 0 or 1 and picks the matching sound and
        // animation.
        int i = Random.Range(0, 2);
        attackEventSound = attackSound[i];
        if (i == 0)
        {
            attackAnimName = "battle_att1";
        }
        else
        {
            attackAnimName = "battle_att2";
        }
        base.AttackState();
    }

    protected override void SpecialActionState()
    {
        if (!string.IsNullOrEmpty(skillSound))
        {
            SoundManager.Instance.EffectSoundPlay(skillSound);
        }
        // Moves the detect object to the Ignore layer while dashing; MoveState puts it back.
        detectSize.gameObject.layer = LayerMask.NameToLayer("Ignore");
        skeletonAnim.timeScale = 2.5f;
        base.SpecialActionState();
    }

    protected override void MoveState()
    {
        if (team == Team.Ally)
        {
            detectSize.gameObject.layer = LayerMask.NameToLayer("Ally");
        }
        else if (team == Team.Enemy)
        {
            detectSize.gameObject.layer = LayerMask.NameToLayer("Enemy");
        }
        base.MoveState();
    }

    protected override void WinState(Team winTeam)
    {
        // Resets the speed in case the battle ends mid-skill.
        skeletonAnim.timeScale = 1f;
        base.WinState(winTeam);
    }
}
