/// <summary>
/// Holds the store's obfuscated receipt key for Apple. No key is held here, so Data is empty.
/// </summary>
public static class AppleTangle
{
    public static byte[] Data()
    {
        return new byte[0];
    }
}
