/*
 * Encrypts and decrypts values asynchronously and decides per SettingType whether a setting's
 * value should be encrypted.
 */
using GalmeRo.Common.Models.Enums;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IEncryptionService
{
    Task<string> DecryptValue(string value);

    Task<string> EncryptValue(string value);

    bool CheckIfShouldBeEncrypted(SettingType settingType);

    Task<bool> CredentialInfoIsUpToDate();
}
