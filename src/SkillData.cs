/*
 * Holds one special skill's cooldown or hit count together with its animation name. onTime records
 * the last use and starts at zero, so a cooldown skill is ready once the clock passes its
 * cooldown.
 */
using UnityEngine;

/// <summary>
/// zero 면 알아서 해라
/// </summary>
public struct SkillData
{
    public float cooldown;
    public float onTime;

    public int attackCount;
    public string animName;

    public SkillData(float cooldown, string animName)
    {
        this.cooldown = cooldown;
        this.attackCount = 0;
        this.animName = animName;
        this.onTime = 0;
    }
    public SkillData(int attackCount, string animName)
    {
        this.cooldown = 0;
        this.attackCount = attackCount;
        this.animName = animName;
        this.onTime = 0;
    }
}
