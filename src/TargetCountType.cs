/// <summary>
/// How many targets DetectTarget returns.
/// </summary>
public enum TargetCountType
{
    SingleTarget,
    MultiTarget,
    All
}
