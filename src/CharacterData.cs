using System;
using System.Collections.Generic;

[Serializable]
public class CharacterData
{
    public string id;
    public int[] illust;
    public ATTACK_TYPE attackType;
    public DEFEND_TYPE defendType;
    public bool canAirAttack;
    public float attackSpeed;
    public float moveSpeed;
    public float attackRange;
    public float range;
    public List<string> skillIdList = new List<string>();

    public CharacterData() { }

    /// <summary>
    /// Fills combat fields only; illust stays null and skillIdList stays empty.
    /// </summary>
    public CharacterData(string id, ATTACK_TYPE attackType, DEFEND_TYPE defendType, bool canAirAttack, float attackSpeed, float moveSpeed, float attackRange, float range)
    {
        this.id = id;
        this.attackType = attackType;
        this.defendType = defendType;
        this.canAirAttack = canAirAttack;
        this.attackSpeed = attackSpeed;
        this.moveSpeed = moveSpeed;
        this.attackRange = attackRange;
        this.range = range;
    }

    /// <summary>
    /// Fills art and skill fields only; combat fields keep their defaults: zero, false, enum value
    /// 0.
    /// </summary>
    public CharacterData(string id, int[] illust, List<string> skillIdList)
    {
        this.id = id;
        this.illust = illust;
        this.skillIdList = skillIdList;
    }
}
