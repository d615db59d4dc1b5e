/*
 * Reads and writes the Active Directory settings stored in the master database, decrypting values
 * whose setting type the encryption service marks as encrypted and encrypting them again on save.
 * Single lookups go through GetByTypeAsync, which the AD and Kerberos flags build on.
 * GetSettingsDictAsync loads the whole category and records per-setting decryption failures
 * instead of throwing. UpdateAsync takes that snapshot first, upserts the non-null submitted
 * values in one transaction, then compares snapshot and submission to build an HTML-formatted
 * audit message.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services;

public class ActiveDirectorySettingsService(IMasterDatabaseFactory masterDatabaseFactory, IEncryptionService encriptionService) : IActiveDirectorySettingsService
{
    private readonly IMasterDatabaseFactory _masterDatabaseFactory = masterDatabaseFactory;
    private readonly IEncryptionService _encriptionService = encriptionService;

    public async Task<bool> IsADEnabled()
    {
        bool adEnabled = default;
        var adSetting = await GetByTypeAsync(SettingType.ActiveDirectoryEnabled);
        // False when the setting is missing or its value isn't a bool.TryParse string such as
        // "true" or "False".
        var result = adSetting != null && bool.TryParse(adSetting.Value, out adEnabled) && adEnabled;
        return result;
    }

    public async Task<bool> IsKerberosEnabled()
    {
        // Kerberos counts only under AD, so a stored "true" Kerberos setting still yields false
        // while AD is off.
        var adEnabled = await IsADEnabled();
        if (!adEnabled)
        {
            return false;
        }

        var kerberosSetting = await GetByTypeAsync(SettingType.KerberosEnabled);
        var result = bool.TryParse(kerberosSetting?.Value, out var kerberos) && kerberos;
        return result;
    }

    public async Task<Setting> GetByTypeAsync(SettingType settingType)
    {
        // Otherwise, during the initial table creation we will hit EntityFramework runtime "could not find schema" exception
        var isAnyMigrationsApplied = await _masterDatabaseFactory.RunInTransactionAsync(
            db => db.GetRepository<IHistoryRepository>().ExistsAsync());

        // With no migration history the settings table can't be queried yet, so every flag built
        // on this reads as disabled.
        if (!isAnyMigrationsApplied)
        {
            return null;
        }

        try
        {
            var setting = await _masterDatabaseFactory.QuerySingleAsync<Setting>(
                async query => await query.FirstOrDefaultAsync(f => f.SettingType == settingType));

            // Only non-null values of encrypted types are decrypted, and a decryption error here
            // isn't caught and reaches the caller.
            if (setting?.Value != null && _encriptionService.CheckIfShouldBeEncrypted(settingType))
            {
                setting.Value = await _encriptionService.DecryptValue(setting.Value);
            }

            return setting;
        }
        catch (NpgsqlException)
        {
            // In case of postgres specific error let's just return null
        }

        // Reached only after a Postgres error, which turns into the same null as a missing
        // setting.
        return null;
    }

    public async Task<Dictionary<SettingType, ActiveDirectorySettingValue>> GetSettingsDictAsync()
    {
        // The AD category is every SettingType whose GetSettingsCategory is "ActiveDirectory", and
        // only stored rows of those types are returned.
        var adSettingsTypes = Enum.GetValues(typeof(SettingType))
            .Cast<SettingType>()
            .Where(s => s.GetSettingsCategory() == "ActiveDirectory")
            .ToList();

        var rawSettings = await _masterDatabaseFactory.QueryAsync<Setting, List<Setting>>(async query =>
            await query.Where(s => adSettingsTypes.Contains(s.SettingType)).ToListAsync());

        var processedSettings = new List<ActiveDirectorySettingValue>();
        foreach (var setting in rawSettings)
        {
            if (!_encriptionService.CheckIfShouldBeEncrypted(setting.SettingType))
            {
                processedSettings.Add(new ActiveDirectorySettingValue(setting, null));
                continue;
            }

            try
            {
                var decryptedValue = await _encriptionService.DecryptValue(setting.Value);
                // A new Setting carries the plaintext, leaving the loaded one unchanged.
                var decryptedSetting = new Setting { Id = setting.Id, SettingType = setting.SettingType, Value = decryptedValue };
                processedSettings.Add(new ActiveDirectorySettingValue(decryptedSetting, null));
            }
            catch (DecryptionException ex)
            {
                // On failure the stored, still-encrypted setting is kept with the exception
                // attached, so one bad value doesn't stop the others loading.
                processedSettings.Add(new ActiveDirectorySettingValue(setting, ex));
            }
        }

        // ToDictionary throws if two stored rows share a SettingType.
        return processedSettings.ToDictionary(k => k.Setting.SettingType, v => v);
    }

    public async Task<string> UpdateAsync(ActiveDirectorySettingsViewModel adSettings)
    {
        // Loaded before the transaction, this snapshot decides update versus insert and supplies
        // the old values for the audit.
        var storedAdSettings = await GetSettingsDictAsync();

        await _masterDatabaseFactory.RunInTransactionAsync(async db =>
        {
            // We don't need to update non modified items (i.e. null value)
            foreach (var (settingsType, value) in adSettings.ToDictionary().Where(w => w.Value != null).ToList())
            {
                var settingsValue = _encriptionService.CheckIfShouldBeEncrypted(settingsType)
                    ? await _encriptionService.EncryptValue(value)
                    : value;
                // A type present in the snapshot but no longer found in the database is skipped
                // rather than re-inserted.
                if (storedAdSettings.TryGetValue(settingsType, out _))
                {
                    var setting = await db.FindAsync<Setting>(s => s.SettingType == settingsType);
                    if (setting != null)
                    {
                        setting.Value = settingsValue;
                        db.Update(setting);
                    }
                }
                else
                {
                    var newSetting = new Setting { SettingType = settingsType, Value = settingsValue };
                    db.Insert(newSetting);
                }
            }

            // One commit covers all changed settings.
            await db.CommitAsync();
        });

        // Old values whose decryption failed are replaced by a placeholder text, so such settings
        // are reported as changed.
        return GetUpdateAuditMessage(
            storedAdSettings.ToDictionary(k => k.Key, v => v.Value.DecryptionException != null ? "Unable to decipher previous data" : v.Value.Setting.Value),
            adSettings.ToDictionary().Where(w => w.Value != null).ToDictionary(k => k.Key, v => v.Value));
    }

    private string GetUpdateAuditMessage(Dictionary<SettingType, string> storedAdSettings, Dictionary<SettingType, string> newAdSettings)
    {
        var messageBuilder = new StringBuilder();
        messageBuilder.AppendLine("Active directory settings have been successfully updated");
        // Only submitted values that were saved reach here; null ones are filtered out by the caller.
        foreach (var adSetting in newAdSettings)
        {
            // Settings absent from the snapshot get a null old value and are always reported.
            messageBuilder.AppendLine(BuildAuditRecord(storedAdSettings.GetValueOrDefault(adSetting.Key), adSetting));
        }

        return messageBuilder.ToString();
    }

    private string BuildAuditRecord(string oldValue, KeyValuePair<SettingType, string> newAdSetting)
    {
        // Do not audit unchanged values, based on equal strings
        if (!string.IsNullOrEmpty(oldValue) && oldValue.Equals(newAdSetting.Value, StringComparison.Ordinal))
        {
            return string.Empty;
        }

        // Encrypted settings are reported by name only, never with their value.
        if (_encriptionService.CheckIfShouldBeEncrypted(newAdSetting.Key))
        {
            return $"<br>\"{Settings.SettingsNames[newAdSetting.Key.ToString()]}\" has been updated";
        }

        // for Boolean parameters use more user-friendly interpretation (Enabled, Disabled)
        var newValue = bool.TryParse(newAdSetting.Value, out var convertedValue) ? convertedValue ? "Enabled" : "Disabled" : newAdSetting.Value;
        return $"<br>\"{Settings.SettingsNames[newAdSetting.Key.ToString()]}\" changed to \"{newValue}\"";
    }
}
