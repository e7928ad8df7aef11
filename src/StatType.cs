/// <summary>
/// Integer indices for unit stats, from HealthPoint at 0 to LifeTime at 15, with Count 16 sizing
/// StatList's array. StatValueType gives the three slots inside each Stat: the base value, a flat
/// bonus added after scaling, and a percent multiplier that Stat clamps to 0–10, with Count 3
/// sizing that array.
/// </summary>
public static class StatType
{
    public static readonly int HealthPoint = 0;
    public static readonly int AttackDamage = 1;
    public static readonly int DefensivePower = 2;
    public static readonly int MoveSpeed = 3;
    public static readonly int AttackSpeed = 4;
    public static readonly int MaxAttackRange = 5;
    public static readonly int MinAttackRange = 6;
    public static readonly int ShieldPoint = 7;
    public static readonly int Critical = 8;
    public static readonly int CriticalDamage = 9;
    public static readonly int Dodge = 10;
    public static readonly int KnockBack = 11;
    public static readonly int HitBack = 12;
    public static readonly int DetectRange = 13;
    public static readonly int SpawnTime = 14;
    public static readonly int LifeTime = 15;

    public static readonly int Count = 16;
}

// StatValue의 종류들
public static class StatValueType
{
    public static readonly int BaseValue = 0;         // 공식값
    public static readonly int BaseBonusValue = 1;    // 버프, 공식 보너스 값
    public static readonly int BaseBounusPersent = 2; // 버프, 공식 보너스 퍼센트 값

    public static readonly int Count = 3;
}
