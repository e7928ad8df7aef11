/// <summary>
/// Something a hit, skill or projectile does to a target.
/// </summary>
public interface IEffect
{
    void Apply(Entity caster, Entity target);
}
