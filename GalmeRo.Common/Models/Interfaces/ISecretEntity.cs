/*
 * Entity holding an encrypted value under a secret key; UpdateEncryptedValue is its only mutator.
 */
namespace GalmeRo.Common.Models.Interfaces;

public interface ISecretEntity : IEntity
{
    string SecretKey { get; }

    string EncryptedValue { get; }

    bool IsDeleted { get; }

    void UpdateEncryptedValue(string encryptedValue);
}
