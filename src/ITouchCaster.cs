/// <summary>
/// A unit whose skill can be asked for by touch.
/// </summary>
public interface ITouchCaster
{
    void UseSkill();
}
