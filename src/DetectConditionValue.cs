/// <summary>
/// Value DetectTarget compares targets by.
/// </summary>
public enum DetectConditionValue
{
    Distance,
    HealthPoint,
    HealthRatio
}
