/*
 * Unit whose attacks also knock a Unit target away from Stella with a fixed power, and each attack
 * is recorded for mission data.
 */
using UnityEngine;

/// <summary>
/// Stella
/// </summary>
public class Stella : Unit
{
    private int baseKnockbackPower;
    private int knockbackPower;
    protected override void OtherInit()
    {
        base.OtherInit();
        baseKnockbackPower = 10;
        attack = new NomalAttack(new DamageEffect());
        // Grows the base 10 by 5 percent plus 0.01 for each level from 2 to the fixed level 15,
        // which gives about 19.995, rounded to 20.
        float temp = baseKnockbackPower;
        entityLevel = 15;
        for (int i = 2; i <= entityLevel; i++)
        {
            temp += 0.01f + temp * 0.05f;
        }
        knockbackPower = Mathf.RoundToInt(temp);
    }

    protected override void Attack()
    {
        base.Attack();
        // 넉백
        int direction = targetEntity.myTr.position.x >= myTr.position.x ? 1 : -1;
        // Pushes right when the target is level with or right of Stella, otherwise left.
        if (targetEntity is Unit)
        {
            ((Unit)targetEntity).KnockBack(knockbackPower * direction);
        }
        BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
    }
}
