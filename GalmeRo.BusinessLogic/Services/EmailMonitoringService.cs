/*
 * Resolves a mail account by id through the accounts service and passes it, along with the
 * caller's other arguments unchanged, to the master mail service to read messages or list folders.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Services;

public class EmailMonitoringService : IEmailMonitoringService
{
    private readonly IMailAccountsService _mailAccountsService;
    private readonly IMasterMailService _masterMailService;
    private readonly ILogger<EmailMonitoringService> _logger;

    public EmailMonitoringService(IMailAccountsService mailAccountsService,
        IMasterMailService masterMailService, ILogger<EmailMonitoringService> logger)
    {
        _mailAccountsService = mailAccountsService;
        _masterMailService = masterMailService;
        _logger = logger;
    }

    /// <summary>
    /// Failures from the account lookup or from the mail read reach the caller, unlike in the
    /// folder lookup below.
    /// </summary>
    public async Task<EmailMessageData> GetEmailMessageAsync(long mailAccountId, string mailFolderName, bool markAsRead, int period, List<EmailMonitoringFilterParameter> filterParameters, CancellationToken cancellationToken = default)
    {
        var mailAccount = await _mailAccountsService.GetByIdAsync(mailAccountId);

        return await _masterMailService.GetMailAsync(mailAccount, mailFolderName, markAsRead, period, filterParameters, cancellationToken);
    }

    /// <summary>
    /// A null id returns an empty list without any lookup. An exception is logged and also ends in
    /// an empty list, so a failure looks the same as an account with no folders.
    /// </summary>
    public async Task<IEnumerable<string>> GetMailFolderHierarchyAsync(long? mailAccountId, CancellationToken cancellationToken = default)
    {
        try
        {
            if (!mailAccountId.HasValue)
            {
                return [];
            }

            var mailAccount = await _mailAccountsService.GetByIdAsync(mailAccountId.Value);

            return await _masterMailService.GetFolderHierarchyAsync(mailAccount, cancellationToken);
        }
        catch (Exception ex)
        {
            // Because this catch also takes OperationCanceledException, a cancelled request
            // returns an empty list instead of throwing.
            _logger.LogError(ex, "An error occurred while getting full email folders hierarchy");
        }

        return [];
    }
}
