/*
 * Unit whose attack is a NomalAttack carrying a single DamageEffect.
 */
using UnityEngine;

/// <summary>
/// Sasha
/// </summary>
public class Sasha : Unit
{
    private int attackNumber;
    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new NomalAttack(new DamageEffect());
    }
}
