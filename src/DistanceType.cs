/// <summary>
/// Whether DetectTarget prefers the nearest or the farthest targets.
/// </summary>
public enum DistanceType
{
    Near,
    Far
}
