/// <summary>
/// Outline that DetectCollider2D builds for its polygon collider.
/// </summary>
public enum ColliderType
{
    Circle,
    Ellipse,
    Cone,
    Trapzoid,
    Rectangle
}
