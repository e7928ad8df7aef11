using System;

/// <summary>
/// One level's stats; rows live in BuildingStatDataInfo's list, where nothing enforces level order
/// or uniqueness.
/// </summary>
[Serializable]
public class BuildingStatData
{
    public int level;
    public float healthPoint;
    public float attackDamage;
    public float defensivePower;
    public int characterLevel;

    public BuildingStatData() { }

    public BuildingStatData(int level, float healthPoint, float attackDamage, float defensivePower, int characterLevel)
    {
        this.level = level;
        this.healthPoint = healthPoint;
        this.attackDamage = attackDamage;
        this.defensivePower = defensivePower;
        this.characterLevel = characterLevel;
    }
}
