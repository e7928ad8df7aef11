/// <summary>
/// How DetectTarget.GetMoveTarget looks for a point to move to.
/// </summary>
public enum SightType
{
    Line,
    Cone,
    None
}
