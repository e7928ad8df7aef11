/// <summary>
/// Battle mode, read from the stage data's "nomal", "defense" or "guard".
/// </summary>
public enum StageType
{
    Nomal,
    Defense,
    Guard
}
