/*
 * Tests whether a mail account's SMTP and IMAP settings work, returning null for a passing check
 * and an error-key string for a failing one. Before a check on an account that is already saved
 * (positive Id), blank credentials are copied in place from the stored account: per-protocol
 * passwords for Default authentication, or the client secret extended setting for Office365. SMTP
 * is tested by really sending a message through IMasterMailService and IMAP by its connection
 * check. Exceptions inside the checks are logged as warnings and mapped to keys, so callers get
 * strings rather than exceptions, except for an unsupported protocol.
 */
using MailAuthenticationTypes = GalmeRo.Workflows.Contracts.Models.Enums.MailAuthenticationTypes;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using MailKit;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common;

namespace GalmeRo.BusinessLogic.Services;

public class MailServerConnectivityService : IMailServerConnectivityService
{
    /// <summary>
    /// Name of the extended setting that holds the Office365 client secret; it is matched exactly,
    /// on both the edited and the saved account.
    /// </summary>
    private const string ClientSecretKey = "ClientSecret";

    private readonly IMasterMailService _mailService;
    private readonly IMailAccountsService _mailAccountsService;
    private readonly ILogger<MailServerConnectivityService> _logger;

    public MailServerConnectivityService(
        IMasterMailService mailingService,
        IMailAccountsService mailAccountsService,
        ILogger<MailServerConnectivityService> logger)
    {
        _mailService = mailingService;
        _mailAccountsService = mailAccountsService;
        _logger = logger;
    }

    /// <summary>
    /// Runs the single-protocol check for SMTP and then IMAP and keys each result by protocol,
    /// where a null value means that check passed. A protocol is skipped only when the account has
    /// no entry for it and uses Default authentication, so for any other authentication type both
    /// are checked. Each check refills passwords separately, so the saved account may be loaded
    /// twice.
    /// </summary>
    public async Task<Dictionary<MailProtocols, string>> CheckConnectivityAsync(
        MailAccountSettings mailAccount,
        CancellationToken cancellationToken = default)
    {
        var results = new Dictionary<MailProtocols, string>();

        foreach (var protocol in new[] { MailProtocols.Smtp, MailProtocols.Imap }
                     .Where(p => mailAccount[p] != null
                                 || mailAccount.AuthenticationType != MailAuthenticationTypes.Default))
        {
            var checkResult = await CheckConnectivityAsync(mailAccount, protocol, cancellationToken);
            results.Add(protocol, checkResult);
        }

        return results;
    }

    public async Task<String?> CheckConnectivityAsync(
        MailAccountSettings mailAccount,
        MailProtocols protocol,
        CancellationToken cancellationToken = default)
    {
        // This mutates the caller's mailAccount, so the check below uses stored secrets when the
        // UI sent them blank.
        await FillPasswordsFromSavedAsync(mailAccount, protocol);

        string? checkResult;
        switch (protocol)
        {
            case MailProtocols.Smtp:
                checkResult = await CheckSmtpConnectivityAsync(mailAccount, cancellationToken);
                break;

            case MailProtocols.Imap:
                checkResult = await CheckImapConnectivityAsync(mailAccount, cancellationToken);
                break;

            default:
                // Only Smtp and Imap are handled, and this exception is not caught here, unlike
                // failures inside the checks.
                throw new NotImplementedException();
        }
        return checkResult;
    }

    /// <summary>
    /// Success is judged only by SendMailAsync returning without an exception, so a passing check
    /// really sends a "Connectivity test" message with an empty body, using the SMTP entry's email
    /// when present and otherwise the account's.
    /// </summary>
    public async Task<string?> CheckSmtpConnectivityAsync(MailAccountSettings mailAccount,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var emailMessage = new EmailMessage(
                "Connectivity test", "",
                mailAccount[MailProtocols.Smtp]?.Email ?? mailAccount.Email,
                mailAccount);
            
            await _mailService.SendMailAsync(emailMessage, cancellationToken);
        }
        catch (ArgumentException ex)
        {
            // ArgumentException is caught first so bad parameters get their own key; protocol
            // errors and every other exception fall to the same generic key.
            _logger.LogWarning(ex, "Incorrect Smtp Parameters Error");
            return "IncorrectSmtpParametersErrorMessage";
        }
        catch (MailKit.ProtocolException ex)
        {
            _logger.LogWarning(ex, "An error occured while checking SMTP connectivity");
            return "GenericSmtpErrorMessage";
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "An error occured while checking SMTP connectivity");
            return "GenericSmtpErrorMessage";
        }

        return null;
    }

    public async Task<string?> CheckImapConnectivityAsync(MailAccountSettings mailAccount,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // A false result and an unexpected exception both map to the generic IMAP key; only
            // argument errors and MailKit authentication failures get distinct keys.
            var valid = await _mailService.CheckImapConnectionAsync(mailAccount, cancellationToken);
            if (!valid)
                return "GenericImapErrorMessage";
        }
        catch (ArgumentException ex)
        {
            _logger.LogWarning(ex, "Incorrect Imap Parameters Error");
            return "IncorrectImapParametersErrorMessage";
        }
        catch (MailKit.Security.AuthenticationException ex)
        {
            _logger.LogWarning(ex, "Authentification Error");
            return "ImapAuthenticationErrorMessage";
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "An error occured while checking IMAP connectivity");
            return "GenericImapErrorMessage";
        }

        return null;
    }

    private async Task FillPasswordsFromSavedAsync(MailAccountSettings mailAccount, MailProtocols protocol)
    {
        // Unsaved accounts have nothing stored to copy from, so their typed values are checked as
        // they are.
        if (mailAccount.Id <= 0)
            return;

        switch (mailAccount.AuthenticationType)
        {
            case MailAuthenticationTypes.Default:
                await FillPasswordsFromSavedByProtocolsAsync(mailAccount, protocol);
                break;
            case MailAuthenticationTypes.Office365:
                await FillPasswordsFromSavedForOffice365Async(mailAccount);
                break;
            default:
                break;
        }
    }

    private async Task FillPasswordsFromSavedForOffice365Async(MailAccountSettings mailAccount)
    {
        // ExtendedSettings and its list may both be null on the edited account; a non-empty typed
        // secret wins and the stored account is not loaded.
        var clientSecretSetting = mailAccount.ExtendedSettings?.Settings?.FirstOrDefault(s => s.Name == ClientSecretKey);
        if (!string.IsNullOrEmpty(clientSecretSetting?.Value))
            return; // Typed

        var savedAccount = await _mailAccountsService.GetByIdAsync(mailAccount.Id);
        var savedClientSecret = savedAccount?.ExtendedSettings?.Settings?.FirstOrDefault(s => s.Name == ClientSecretKey);
        if (string.IsNullOrEmpty(savedClientSecret?.Value))
            return;

        // Assign saved value to selected account
        if (clientSecretSetting != null)
        {
            clientSecretSetting.Value = savedClientSecret.Value;
        }
        else
        {
            // When the edited account has no ClientSecret entry at all, one is appended carrying
            // the saved value.
            mailAccount.ExtendedSettings.Settings.Add(new ExtendedSetting { Name = ClientSecretKey, Value = savedClientSecret.Value });
        }
    }

    private async Task FillPasswordsFromSavedByProtocolsAsync(MailAccountSettings mailAccount, MailProtocols protocol)
    {
        // Only the protocol being checked is refilled; without an entry for it nothing changes,
        // not even the account password.
        var protocolEntry = mailAccount.Protocols?.FirstOrDefault(p => p.Protocol == protocol);
        if (protocolEntry == null)
            return;

        // If at least one password is filled in, then we consider everything filled in (at least in UI)
        if (!string.IsNullOrEmpty(mailAccount.Password) || !string.IsNullOrEmpty(protocolEntry.Password))
            return;

        var savedAccount = await _mailAccountsService.GetByIdAsync(mailAccount.Id);
        if (savedAccount == null)
            return;

        // Both passwords were empty here, so the account password is replaced outright, while the
        // protocol password is replaced only when the saved entry for the same protocol is
        // non-empty.
        mailAccount.Password = savedAccount.Password;
        var savedProtocol = savedAccount.Protocols?.FirstOrDefault(p => p.Protocol == protocol);
        if (savedProtocol != null && !string.IsNullOrEmpty(savedProtocol.Password))
            protocolEntry.Password = savedProtocol.Password;
    }
}
