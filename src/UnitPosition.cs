/// <summary>
/// Where GeneratorManager.AutoSpawnEntity places a unit: at the front line, the middle or the back.
/// </summary>
public enum UnitPosition
{
    NEAR,
    MIDDLE,
    FAR
}
