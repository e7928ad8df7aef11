/// <summary>
/// A lasting change to an entity that can be undone; each holder applies its own copy.
/// </summary>
public interface IAura
{
    void Apply(Entity combat);

    void Reverse(Entity combat);

    IAura Clone();
}
