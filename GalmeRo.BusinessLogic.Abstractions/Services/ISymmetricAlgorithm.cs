using GalmeRo.BusinessLogic.Abstractions.Models.Credentials;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Service for symmetric algorithms like aes or crystals kyber
    /// </summary>
    public interface ISymmetricAlgorithm
    {
        /// <summary>
        /// Generate secret
        /// </summary>
        /// <returns>Generated secret</returns>
        Secret GenerateSecret();

        /// <summary>
        /// Encrypt text
        /// </summary>
        /// <param name="data">Text to encrypt</param>
        /// <param name="secret">Secret</param>
        /// <returns>Encrypted data</returns>
        byte[] Encrypt(string data, Secret secret);

        /// <summary>
        /// Decrypt data
        /// </summary>
        /// <param name="encryptedData">Encrypted data</param>
        /// <param name="secret">Secret</param>
        /// <returns>Decrypted data</returns>
        string Decrypt(byte[] encryptedData, Secret secret);
    }
}
