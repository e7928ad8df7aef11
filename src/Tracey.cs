/*
 * Unit with a plain damaging attack that plays the tracey_normal sound each time it enters the
 * attack state.
 */
using UnityEngine;

/// <summary>
/// Tracey
/// </summary>
public class Tracey : Unit
{
    private static string attackSound = "tracey_normal";
    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new DamageEffect());
    }

    protected override void AttackState()
    {
        if (!string.IsNullOrEmpty(attackSound))
        {
            SoundManager.Instance.EffectSoundPlay(attackSound);
        }
        base.AttackState();
    }
}
