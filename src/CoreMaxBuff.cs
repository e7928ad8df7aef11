/*
 * Once the base buff has been paid for, starts the particle and UI effects and sets the battle
 * UI's core value to 10.
 */
using UnityEngine;

public class CoreMaxBuff : SpecialBuff
{
    public ParticleSystem coreMaxEffect;
    public GameObject coreMaxUIEffect;

    public override void UseBuffAction()
    {
        base.UseBuffAction();
        if (!canUse)
        {
            return;
        }
        coreMaxEffect.gameObject.SetActive(true);
        coreMaxUIEffect.SetActive(true);
        coreMaxEffect.Play();
        BattleUIMaster.Instance.CoreValue = 10;
    }
}
