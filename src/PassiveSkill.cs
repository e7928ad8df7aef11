/*
 * Skill with an extra integer passive type that callers set directly.
 */
using UnityEngine;

public class PassiveSkill : Skill
{
    public int passiveType;
    public PassiveSkill(string skillName, string skillDesc) : base(skillName, skillDesc)
    {

    }
}
