/// <summary>
/// Abstract base for detection logic bound to a combat Entity, with a settable combat direction.
/// </summary>
public abstract class Detect
{
    public Entity combat;
    public abstract void DetectCheck();

    public abstract void SetDirection(CombatDirection direction);
}
