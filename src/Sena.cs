/*
 * Unit with a plain damaging attack that resists knockback. It skips its hit reaction by going
 * straight back to Move. It alternates between battle_att1 and battle_att2 on each attack.
 */
using UnityEngine;

/// <summary>
/// Sena
/// </summary>
public class Sena : Unit
{
    private int attackNumber;
    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new DamageEffect());
        // Raises the IgnoreKnockback count by one, so this unit starts with knockback immunity.
        effectStateList[EffectStateType.IgnoreKnockback].stateCount++;
    }

    protected override void HitState()
    {
        ChangeState(StateType.Move);
    }

    protected override void AttackState()
    {
        if (attackNumber == 0)
        {
            attackAnimName = "battle_att1";
            attackNumber = 1;
        }
        else if (attackNumber == 1)
        {
            attackAnimName = "battle_att2";
            attackNumber = 0;
        }
        base.AttackState();
    }
}
