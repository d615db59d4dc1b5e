// Replacement for the NETCore.Encrypt package's EncryptProvider (not served by any registry here),
// over System.Security.Cryptography. Only the member GalmeRo.Common Services/SecurityService.cs calls:
// RSADecrypt with a private key given as JSON of the RSA parameters (base64 Modulus, Exponent, P, Q,
// DP, DQ, InverseQ, D) or, with isPemKey, as PEM; the cipher text is a hex string, the plain text UTF-8.

using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace NETCore.Encrypt;

public static class EncryptProvider
{
    public static string RSADecrypt(string privateKey, string srcString, RSAEncryptionPadding padding, bool isPemKey = false)
    {
        using var rsa = RSA.Create();
        if (isPemKey)
        {
            rsa.ImportFromPem(privateKey);
        }
        else
        {
            rsa.ImportParameters(FromJson(privateKey));
        }

        var decrypted = rsa.Decrypt(Convert.FromHexString(srcString), padding);
        return Encoding.UTF8.GetString(decrypted);
    }

    private static RSAParameters FromJson(string json)
    {
        var key = JsonSerializer.Deserialize<RsaKeyJson>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                  ?? throw new ArgumentException("Invalid JSON RSA key.", nameof(json));

        return new RSAParameters
        {
            Modulus = FromBase64(key.Modulus),
            Exponent = FromBase64(key.Exponent),
            P = FromBase64(key.P),
            Q = FromBase64(key.Q),
            DP = FromBase64(key.DP),
            DQ = FromBase64(key.DQ),
            InverseQ = FromBase64(key.InverseQ),
            D = FromBase64(key.D)
        };
    }

    private static byte[]? FromBase64(string? value) => value is null ? null : Convert.FromBase64String(value);

    private sealed record RsaKeyJson(string? Modulus, string? Exponent, string? P, string? Q, string? DP, string? DQ, string? InverseQ, string? D);
}
