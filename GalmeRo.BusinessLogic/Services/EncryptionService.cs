/*
 * Encrypts and decrypts setting values through the credential manager, passing it the first
 * CredentialInfo row read from the master database. That row is re-read on every encrypt or
 * decrypt call. The list of setting types needing encryption is fetched once at construction and
 * cached, so later changes to it are not seen. Null, empty or whitespace-only input skips both the
 * database and the credential manager.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Services;

public sealed class EncryptionService : IEncryptionService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly ICredentialManager _credentialManager;
    /// <summary>
    /// Snapshot taken in the constructor; CheckIfShouldBeEncrypted answers only from this list.
    /// </summary>
    private readonly List<SettingType> _settingsToBeEncrypted;

    public EncryptionService(IMasterDatabaseFactory databaseFactory, ICredentialManager credentialManager)
    {
        _databaseFactory = databaseFactory;
        _credentialManager = credentialManager;
        _settingsToBeEncrypted = _credentialManager.GetEncryptedSettingTypes();
    }

    public async Task<string> DecryptValue(string value)
    {
        // Blank values come back unchanged, so they are stored and read as plain text.
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        // Loaded per call rather than cached, so each value costs one database query.
        var credentialInfo = await GetCredentialInfo();
        var decriptedValue = _credentialManager.DecryptData(value, credentialInfo);

        return decriptedValue;
    }

    public async Task<string> EncryptValue(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        var credentialInfo = await GetCredentialInfo();
        var encriptedValue = _credentialManager.EncryptData(value, credentialInfo);

        return encriptedValue;
    }

    public bool CheckIfShouldBeEncrypted(SettingType settingType)
    {
        // Linear scan over the cached list; any type not present returns false.
        return _settingsToBeEncrypted.Any(s => s == settingType);
    }

    public async Task<bool> CredentialInfoIsUpToDate()
    {
        return await _credentialManager.CredentialInfoIsUpToDate();
    }

    private async Task<CredentialInfo> GetCredentialInfo()
    {
        // FirstOrDefaultAsync yields null when no credential row exists, and that null is handed
        // straight to the credential manager.
        var credentialInfo = await _databaseFactory.QuerySingleAsync<CredentialInfo>(credential => credential.FirstOrDefaultAsync());
        return credentialInfo;
    }
}
