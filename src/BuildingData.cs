using System;

/// <summary>
/// Static settings for one building, held as values of BuildingDataDictionary. Nothing here ties
/// the id field to its dictionary key, so the two can differ.
/// </summary>
[Serializable]
public class BuildingData
{
    public string id;
    public ATTACK_TYPE attackType;
    public DEFEND_TYPE defendType;
    public bool canAirAttack;
    public float attackSpeed;
    public float attackRange;
    public float range;
    public float maintenanceTime;

    public string unit;
    public int unitCnt;

    public int createTime;

    public BuildingData() { }

    public BuildingData(string id, ATTACK_TYPE attackType, DEFEND_TYPE defendType, bool canAirAttack, float attackSpeed, float attackRange, float range, float maintenanceTime, string unit, int unitCnt, int createTime)
    {
        this.id = id;
        this.attackType = attackType;
        this.defendType = defendType;
        this.canAirAttack = canAirAttack;
        this.attackSpeed = attackSpeed;
        this.attackRange = attackRange;
        this.range = range;
        this.maintenanceTime = maintenanceTime;
        this.unit = unit;
        this.unitCnt = unitCnt;
        this.createTime = createTime;
    }
}
