/*
 * Once the base buff has been paid for, heals every ally through one reused HealEffect whose
 * amount is set per ally from GetHealthRatio(1), then plays a heal effect at the screen centre
 * position.
 */
using UnityEngine;

public class WideHealBuff : SpecialBuff
{
    HealEffect healEffect;
    public ParticleSystem wideHealEffect;

    protected override void Awake()
    {
        base.Awake();
        healEffect = new HealEffect();
    }

    public override void UseBuffAction()
    {
        base.UseBuffAction();
        if (!canUse)
        {
            return;
        }
        var allys = GeneratorManager.Instance.allys;
        int length = allys.Count;
        for (int i = 0; i < length; ++i)
        {
            healEffect.healAmount = allys[i].GetHealthRatio(1);
            healEffect.Apply(null, allys[i]);
        }
        wideHealEffect.transform.localPosition = ScreenHandler.ScreenCenterPos;
        wideHealEffect.Play();
    }
}
