using System.Security.Cryptography;

/// <summary>
/// Reads the hidden client certificate (Resources "SSL/ssl"). Its key is not held here and the
/// text is not decoded: every call throws, so the caller fails as with a wrong key.
/// </summary>
public static class AES
{
    public static string AESDecrypt256(string cipherText)
    {
        throw new CryptographicException("AES.AESDecrypt256: the key of the hidden certificate is not held here.");
    }
}
