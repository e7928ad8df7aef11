/// <summary>
/// Indexes into EffectStateList. Count sizes the array and must stay one past the last index.
/// </summary>
public static class EffectStateType
{
    public static readonly int Stun = 0;
    public static readonly int Knockback = 1;
    public static readonly int IgnoreKnockback = 2;         // Knockback 무효
    public static readonly int SurelyKnockback = 3;         // Knockback 무조건 적용
    public static readonly int Invincible = 4;              // 공격 무효
    public static readonly int Silence = 5;                 // 스킬 사용 불가
    public static readonly int Clone = 6;

    public static readonly int Count = 7;
}
