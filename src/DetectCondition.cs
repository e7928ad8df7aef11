/// <summary>
/// How DetectTarget picks among the targets in range.
/// </summary>
public enum DetectCondition
{
    None,
    Random,
    High,
    Low,
    Highest,
    Lowest
}
