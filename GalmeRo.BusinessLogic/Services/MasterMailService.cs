/*
 * Routes mail operations for an account to one of three provider services and builds the
 * MailSettings they receive. Office365 authentication goes to the Office365 provider; other types
 * use MailKit, except SMTP sends matching the SMTP_587 port with SSL while the OldMailClient
 * feature flag is on, which use System.Net.Mail. Settings come from GetSettings, which throws
 * NotImplementedException for authentication types other than Default and Office365, so every
 * public method fails that way for them. Sending falls back to the default account when the
 * message names none.
 */
using MailAuthenticationTypes = GalmeRo.Workflows.Contracts.Models.Enums.MailAuthenticationTypes;
using LinqKit;
using Microsoft.FeatureManagement;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Services;

public sealed class MasterMailService : IMasterMailService
{
    private readonly IMailKitProviderService _mailKitProvider;
    private readonly ISystemNetMailProviderService _systemNetMailProvider;
    private readonly IOffice365MailProviderService _office365Provider;
    private readonly IMailAccountsService _mailAccountsService;
    private readonly IFeatureManager _featureManager;

    public MasterMailService(IMailKitProviderService mailKitProvider, ISystemNetMailProviderService systemNetMailProvider,
        IOffice365MailProviderService office365Provider, IMailAccountsService mailAccountsService,
        IFeatureManager featureManager)
    {
        _mailKitProvider = mailKitProvider;
        _systemNetMailProvider = systemNetMailProvider;
        _office365Provider = office365Provider;
        _mailAccountsService = mailAccountsService;
        _featureManager = featureManager;
    }

    #region Send SMTP messages

    public async Task SendMailAsync(
        EmailMessage emailMessage,
        CancellationToken cancellationToken = default)
    {
        // EmailFrom is the sending account; if it is null the default account is looked up, and
        // with neither available sending stops before any provider is chosen.
        var mailAccount = emailMessage.EmailFrom ?? await _mailAccountsService.GetDefaultAsync();
        if (mailAccount == null)
            throw new InvalidOperationException("Mail account not specified and default account not found");

        var (smtpProvider, settings) = await GetSmtpMailProviderAndSettingsAsync(mailAccount);

        await smtpProvider.SendMailAsync(settings, emailMessage.Subject,
            emailMessage.Body, emailMessage.EmailTo, cancellationToken);
    }

    #endregion

    #region Imap Services

    public async Task<bool> CheckImapConnectionAsync(
        MailAccountSettings mailAccount,
        CancellationToken cancellationToken = default)
    {
        var (provider, settings) = await GetImapMailProviderAndSettingsAsync(mailAccount);
        return await provider.CheckImapConnectionAsync(settings, cancellationToken);
    }

    public async Task<EmailMessageData?> GetMailAsync(
        MailAccountSettings mailAccount,
        string mailFolderName,
        bool markAsRead,
        int period,
        List<EmailMonitoringFilterParameter> filterParameters,
        CancellationToken cancellationToken = default)
    {
        var (provider, settings) = await GetImapMailProviderAndSettingsAsync(mailAccount);

        return await provider.GetMailAsync(settings, mailFolderName, markAsRead, period, filterParameters, 
            cancellationToken);
    }

    public async Task<IEnumerable<string>> GetFolderHierarchyAsync(MailAccountSettings mailAccount,
        CancellationToken cancellationToken = default)
    {
        var (provider, settings) = await GetImapMailProviderAndSettingsAsync(mailAccount);

        return await provider.GetFolderHierarchyAsync(settings, cancellationToken);
    }

    #endregion

    #region ConfirmationPath IMAP services  

    public async Task<IEnumerable<ConfirmationPathModel>> GetConfirmationPathAsync(
        IEnumerable<MailAccountSettings> mailAccounts,
        List<ConfirmationPathRequest> activityKeyList,
        CancellationToken cancellationToken = default)
    {
        var resultsList = new List<ConfirmationPathModel>();

        // Requests are grouped by MailAccountId so each account's provider is called once with all
        // its requests, and results are appended in group order. A group whose id is not among
        // mailAccounts is skipped silently, yielding no entries rather than an error.
        var activityKeysGroupedByMailAccountId = activityKeyList.GroupBy(p => p.MailAccountId);
        foreach (var group in activityKeysGroupedByMailAccountId)
        {
            var mailAccount = mailAccounts.FirstOrDefault(p => p.Id == group.Key);
            if (mailAccount == null)
                continue;

            var (provider, settings) = await GetImapMailProviderAndSettingsAsync(mailAccount);
            var result = await provider.GetConfirmationPathAsync(settings, group.ToList(), cancellationToken);
            result.ForEach(resultsList.Add);
        }

        return resultsList;
    }

    #endregion

    #region Private

    private async Task<(IMailProviderService mailProvider, MailSettings settings)> GetImapMailProviderAndSettingsAsync(
        MailAccountSettings mailAccount)
    {
        var settings = GetSettings(mailAccount, MailProtocols.Imap);
        // Only the authentication type picks the IMAP provider, with Office365 going to its own
        // provider and every other value to MailKit, though GetSettings above has already thrown
        // for unsupported types.
        IMailProviderService provider = mailAccount.AuthenticationType switch
        {
            MailAuthenticationTypes.Office365 => _office365Provider,
            _ => _mailKitProvider
        };

        return (provider, settings);
    }

    private async Task<(IMailProviderService mailProvider, MailSettings settings)> GetSmtpMailProviderAndSettingsAsync(
        MailAccountSettings mailAccount)
    {
        // Settings are built before the switch, so an unsupported authentication type throws here
        // and never reaches provider selection.
        var mailSettings = GetSettings(mailAccount, MailProtocols.Smtp);

        switch (mailAccount.AuthenticationType)
        {
            case MailAuthenticationTypes.Office365:
                return (_office365Provider, mailSettings);
            // The feature flag is queried only when port and SSL both match, because &&
            // short-circuits; a port-587 account without SSL, or any other port, goes to MailKit.
            default:
                // Non-standard behavior here:
                // System.Net.Mail is used with Port 587 and SSL only when the feature flag is enabled
                if (mailSettings is { Port: Settings.SMTP_587, EnableSsl: true } && await _featureManager.IsEnabledAsync("OldMailClient"))
                    return (_systemNetMailProvider, mailSettings);
                else
                    return (_mailKitProvider, mailSettings);
        }
    }

    /// <summary>
    /// Default accounts get settings built from the account for the requested protocol; Office365
    /// accounts get only a login equal to the account email plus the extended settings, identical
    /// for SMTP and IMAP.
    /// </summary>
    private static MailSettings GetSettings(MailAccountSettings mailAccount, MailProtocols mailProtocol)
    {
        switch (mailAccount.AuthenticationType)
        {
            case MailAuthenticationTypes.Default:
                if (mailProtocol is MailProtocols.Smtp or MailProtocols.Imap)
                    return new MailSettings(mailAccount, mailProtocol);
                break;

            case MailAuthenticationTypes.Office365:
                if (mailProtocol is MailProtocols.Imap or MailProtocols.Smtp)
                {
                    return new MailSettings()
                    {
                        Login = mailAccount.Email,
                        ExtendedSettings = mailAccount.ExtendedSettings
                    };
                }
                break;
        }

        // Reached for any authentication type besides Default and Office365, or any protocol other
        // than Smtp and Imap.
        throw new NotImplementedException();
    }

    #endregion
}
