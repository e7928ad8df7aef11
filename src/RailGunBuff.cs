/*
 * Once the base buff has been paid for, fires the ally base's rail gun.
 */
using UnityEngine;

public class RailGunBuff : SpecialBuff
{
    public override void UseBuffAction()
    {
        base.UseBuffAction();
        if (!canUse)
        {
            return;
        }
        BattleSceneManager.Instance.allyBase.RailGun();
    }
}
