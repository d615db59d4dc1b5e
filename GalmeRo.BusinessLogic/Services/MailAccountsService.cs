/*
 * Loads mail account settings from the master database and hands them back with their stored
 * secrets decrypted in place. The three read paths fetch entities and pass each one through
 * DecryptMailAccountPasswordsAsync: the default account, a single account by id, and a list by
 * ids. That helper overwrites the account password, every protocol password and the "ClientSecret"
 * extended setting with decrypted values from the encryption service. The IMAP check only tests
 * for existence and decrypts nothing.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public sealed class MailAccountsService : IMailAccountsService
{
    /// <summary>
    /// Source of every query and lookup in this service.
    /// </summary>
    private readonly IMasterDatabaseFactory _db;
    /// <summary>
    /// Decrypts the secret values held in the stored settings.
    /// </summary>
    private readonly IEncryptionService _encryptionService;

    /// <summary>
    /// Initializes a new instance of the <see cref="MailAccountsService"/> class.
    /// </summary>
    /// <param name="db">The database factory.</param>
    /// <param name="encryptionService">The encryption service.</param>
    public MailAccountsService(IMasterDatabaseFactory db, IEncryptionService encryptionService)
    {
        _db = db;
        _encryptionService = encryptionService;
    }

    /// <inheritdoc />
    public async Task<MailAccountSettings?> GetDefaultAsync()
    {
        // Takes the first account flagged as default, or null when no account has the flag.
        var mailAccount = await _db.QuerySingleAsync<MailAccountSettings?>(
            query => query.Where(x => x.IsDefault)
                .FirstOrDefaultAsync());

        // A missing default account is returned as null without reaching the decryption step.
        if (mailAccount != null)
        {
            await DecryptMailAccountPasswordsAsync(mailAccount);
        }

        return mailAccount;
    }

    /// <inheritdoc />
    public async Task<MailAccountSettings> GetByIdAsync(long id)
    {
        var mailAccount = await _db.GetByIdOrThrowAsync<MailAccountSettings>(id);
        // Decryption assigns to the loaded entity's own properties, so the caller receives
        // plaintext secrets.
        await DecryptMailAccountPasswordsAsync(mailAccount);
        return mailAccount;
    }

    /// <inheritdoc />
    public Task<bool> CheckImapSettingsExistsAsync()
    {
        // Only asks whether any protocol row uses IMAP; no settings are loaded or decrypted.
        return _db.HasAnyAsync<MailAccountSettingsProtocol>(x => x.Protocol == GalmeRo.Common.Enums.MailProtocols.Imap);
    }

    /// <inheritdoc />
    public async Task<MailAccountSettings[]> GetListByIdAsync(long[] ids)
    {
        // The projection copies only the listed columns with the protocols, whose passwords are
        // decrypted with the account password and client secret.
        var settingsArray = await _db.QueryAsync<MailAccountSettings, MailAccountSettings[]>(query => query.Where(x => ids.Contains(x.Id)).Select(s => new MailAccountSettings
        {
            Id = s.Id,
            Name = s.Name,
            ReplyAddress = s.ReplyAddress,
            Email = s.Email,
            Login = s.Login,
            Password = s.Password,
            SmtpServer = s.SmtpServer,
            SmtpLoginAsEmail = s.SmtpLoginAsEmail,
            SmtpEnableSsl = s.SmtpEnableSsl,
            UseDefaultCredentials = s.UseDefaultCredentials,
            IsDefault = s.IsDefault,
            ExtendedSettings = s.ExtendedSettings,
            AuthenticationType = s.AuthenticationType,
            EnableSsl = s.EnableSsl,
            UseDifferentEmailCredentials = s.UseDifferentEmailCredentials,
            Protocols = s.Protocols
        }).ToArrayAsync());

        // Ids with no matching row are simply absent, so the array can be shorter than ids, and a
        // repeated id still yields one account.
        foreach (var settings in settingsArray)
        {
            await DecryptMailAccountPasswordsAsync(settings!);
        }

        return settingsArray!;
    }

    /// <summary>
    /// Replaces each encrypted secret on the given settings with its decrypted value, one awaited
    /// call per secret.
    /// </summary>
    private async Task DecryptMailAccountPasswordsAsync(MailAccountSettings settings)
    {
        // Null or empty passwords are left unchanged and never sent to decryption.
        if (!string.IsNullOrEmpty(settings.Password))
        {
            settings.Password = await _encryptionService.DecryptValue(settings.Password);
        }
        // Protocols can be null when they were not loaded, in which case there is nothing to
        // decrypt.
        if (settings.Protocols != null)
        {
            foreach (var protocol in settings.Protocols)
            {
                if (!string.IsNullOrEmpty(protocol.Password))
                    protocol.Password = await _encryptionService.DecryptValue(protocol.Password);
            }
        }
        if (settings.ExtendedSettings?.Settings != null)
        {
            // Only the first setting whose name exactly matches "ClientSecret" is decrypted; all
            // other extended settings keep their stored values.
            var clientSecretSetting = settings.ExtendedSettings.Settings.FirstOrDefault(s => s.Name == "ClientSecret");
            if (clientSecretSetting != null && !string.IsNullOrEmpty(clientSecretSetting.Value))
            {
                clientSecretSetting.Value = await _encryptionService.DecryptValue(clientSecretSetting.Value);
            }
        }
    }
}
