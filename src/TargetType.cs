/// <summary>
/// Kind of target a detection keeps: units, buildings or both.
/// </summary>
public enum TargetType
{
    Unit,
    Building,
    All
}
