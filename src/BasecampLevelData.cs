using System;

/// <summary>
/// No constructors; every field starts at zero until filled in.
/// </summary>
[Serializable]
public class BasecampLevelData
{
    public int level;
    public int attackPoint;
    public int attackPointPrice;
    public int healthPoint;
    public int healthPointPrice;
    public float coreProduceSpeed;
    public int coreProduceSpeedPrice;
}
