/// <summary>
/// None comes last, so an unset field is Left (0), not None (2).
/// </summary>
public enum CombatDirection
{
    Left,
    Right,
    None
}
