/*
 * Defines a passive skill that only passes its name and description to PassiveSkill.
 */
using UnityEngine;


public class AbsorbPassive : PassiveSkill
{
    public AbsorbPassive(string skillName, string skillDesc) : base(skillName, skillDesc)
    {
    }
}
