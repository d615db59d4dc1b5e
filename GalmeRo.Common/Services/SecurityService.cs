/*
 * Decrypts RSA-encrypted strings using a key held as a constant, and turns any failure into a
 * fixed message string.
 */
using System.Security.Cryptography;
using NETCore.Encrypt;

namespace GalmeRo.Common.Services;

public class SecurityService
{
    private const string Key = "<RSA_PRIVATE_KEY_JSON>";
    
    public static string DecryptString(string value)
    {
        try
        {
            return EncryptProvider.RSADecrypt(Key, value.Trim(), RSAEncryptionPadding.Pkcs1, false);
        }
        catch
        {
            // Any exception, including one from Trim on a null value, yields this text instead of
            // propagating, so callers can detect failure only by comparing against it.
            return "DECRYPTION ERROR!!! Try again.";
        }
    }
}
