/// <summary>
/// Holds the store's obfuscated receipt key for Google Play. No key is held here, so Data is empty.
/// </summary>
public static class GooglePlayTangle
{
    public static byte[] Data()
    {
        return new byte[0];
    }
}
