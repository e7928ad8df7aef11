using System;

/// <summary>
/// Stats for one level; rows are kept in CharacterStatDataInfo's list.
/// </summary>
[Serializable]
public class CharacterStatData
{
    public int level;
    public float healthPoint;
    public float attackDamage;
    public float defensivePower;

    public CharacterStatData() { }

    public CharacterStatData(int level, float healthPoint, float attackDamage, float defensivePower)
    {
        this.level = level;
        this.healthPoint = healthPoint;
        this.attackDamage = attackDamage;
        this.defensivePower = defensivePower;
    }
}
