/*
 * Declares mail operations: sending an EmailMessage, plus calls that each take MailAccountSettings
 * for a connection check, a mail fetch, a folder listing and a confirmation lookup. Every method
 * accepts an optional cancellation token.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface IMasterMailService
{
    Task SendMailAsync(EmailMessage emailMessage, CancellationToken cancellationToken = default);

    Task<bool> CheckImapConnectionAsync(MailAccountSettings mailAccount, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the folder by name, together with a read-marking flag, an integer period and a list of
    /// filter parameters.
    /// </summary>
    Task<EmailMessageData> GetMailAsync(MailAccountSettings mailAccount, string mailFolderName, bool markAsRead,
        int period, List<EmailMonitoringFilterParameter> filterParameters, CancellationToken cancellationToken = default);

    Task<IEnumerable<string>> GetFolderHierarchyAsync(MailAccountSettings mailAccount,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other account calls, this takes a set of accounts and a list of requests
    /// together.
    /// </summary>
    Task<IEnumerable<ConfirmationPathModel>> GetConfirmationPathAsync(
        IEnumerable<MailAccountSettings> mailAccounts,
        List<ConfirmationPathRequest> activityKeyList, CancellationToken cancellationToken = default);
}
