/*
 * StarConditionType gives integer indices for star conditions, with Count 6. Stat stores three
 * components of one value, indexed by StatValueType, and recomputes its final value on every
 * indexer write.
 */
using UnityEngine;

public static class StarConditionType
{
    public static readonly int PlayTime = 0;
    public static readonly int DieAlly = 1;
    public static readonly int DieEnemy = 2;
    public static readonly int SpawnUnit = 3;
    public static readonly int BaseHealthRatio = 4;
    public static readonly int UseBuffCount = 5;

    public static readonly int Count = 6;
}

// 강화에 따라 값을 조정해야 하는 유닛의 Stat
public class Stat
{
    /// <summary>
    /// FinalValue stays 0 until the first write through the indexer, because the constructor sets
    /// the percent slot directly without recomputing.
    /// </summary>
    float finalValue;
    float[] statValues = new float[StatValueType.Count];
    public Stat()
    {
        // A percent of 1 lets the base value pass through unscaled.
        statValues[StatValueType.BaseBounusPersent] = 1;
    }
    public float BaseValue { get { return statValues[StatValueType.BaseValue]; }}
    public float FinalValue { get { return finalValue; } }
    public float this[int index]
    {
        get { return statValues[index]; }
        set
        {
            statValues[index] = value;
            CalcValue();
        }
    }

    void CalcValue()
    {
        // The result is base × percent (clamped to 0–10) + bonus. For example, base 50, percent
        // 1.2 and bonus 5 give 65, and a percent of 15 is treated as 10.
        finalValue = statValues[StatValueType.BaseValue] * Mathf.Clamp(statValues[StatValueType.BaseBounusPersent], 0, 10) + statValues[StatValueType.BaseBonusValue];
    }
}
