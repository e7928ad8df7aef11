/// <summary>
/// Range kind a DetectTarget is made with; the code names no member.
/// </summary>
public enum DetectRangeType
{
}
