/*
 * Wraps .NET AES for string data. GenerateSecret creates a random key and IV and packs them into a
 * Secret. Encrypt writes the text through a CryptoStream into a byte array, and Decrypt reads it
 * back with the same Secret. The Secret's Salt carries the IV, so decryption needs the exact key
 * and Salt used to encrypt.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Credentials;
using GalmeRo.BusinessLogic.Abstractions.Services;
using System.Security.Cryptography;

namespace GalmeRo.BusinessLogic.Services.SymmetricAlgorithm;

public class AdvancedEncryptionStandard : ISymmetricAlgorithm
{
    public Secret GenerateSecret()
    {
        using var aes = Aes.Create();
        aes.GenerateKey();
        aes.GenerateIV();
        return new Secret(aes.Key, aes.IV);
    }
    
    public byte[] Encrypt(string data, Secret secret)
    {
        // Empty strings are rejected as well as null, and both raise ArgumentNullException.
        if (data == null || data.Length <= 0)
            throw new ArgumentNullException(nameof(data));
        
        ValidateSecret(secret);

        byte[] encrypted;
        using var aes = Aes.Create();
        aes.Key = secret.Key;
        aes.IV = secret.Salt;
        var enc = aes.CreateEncryptor(aes.Key, aes.IV);
        using (var ms = new MemoryStream())
        using (var cs = new CryptoStream(ms, enc, CryptoStreamMode.Write))
        {
            // Disposing the writer also closes the CryptoStream, which writes the final padded
            // block. ToArray still works on the closed MemoryStream, so it must come after this
            // dispose to get the full ciphertext.
            using (var sw = new StreamWriter(cs))
                sw.Write(data);
            encrypted = ms.ToArray();
        }

        return encrypted;
    }
    
    public string Decrypt(byte[] encryptedData, Secret secret)
    {
        if (encryptedData == null || encryptedData.Length <= 0)
            throw new ArgumentNullException(nameof(encryptedData));
        
        ValidateSecret(secret);

        string plaintext = null;
        using var aes = Aes.Create();
        aes.Key = secret.Key;
        aes.IV = secret.Salt;
        var dec = aes.CreateDecryptor(aes.Key, aes.IV);
        using (var ms = new MemoryStream(encryptedData))
        using (var cs = new CryptoStream(ms, dec, CryptoStreamMode.Read))
        using (var sr = new StreamReader(cs))
            plaintext = sr.ReadToEnd();

        return plaintext;
    }

    /// <summary>
    /// Checks only that the key and IV are present and non-empty, not their lengths.
    /// </summary>
    private static void ValidateSecret(Secret secret)
    {
        if(secret.Key == null || secret.Key.Length <= 0)
            throw new ArgumentNullException(nameof(secret.Key));
        
        if(secret.Salt == null || secret.Salt.Length <= 0)
            throw new ArgumentNullException(nameof(secret.Salt));
    }
}
