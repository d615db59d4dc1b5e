/*
 * Declares mail operations that each take MailSettings directly: sending, reading one message from
 * a folder, listing folders, resolving confirmation paths and checking an IMAP connection. Every
 * member accepts an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IMailProviderService
    {
        Task SendMailAsync(MailSettings mailSettings, string subject, string body, string emailTo, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same folder, mark-as-read, period and filter inputs as
        /// IEmailMonitoringService.GetEmailMessageAsync, but with settings in place of an account
        /// id.
        /// </summary>
        Task<EmailMessageData> GetMailAsync(MailSettings mailSettings, string mailFolderName, bool markAsRead, int period,
            List<EmailMonitoringFilterParameter> filterParameters, System.Threading.CancellationToken cancellationToken = default);

        Task<IEnumerable<string>> GetFolderHierarchyAsync(MailSettings mailSettings, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes a list of confirmation path requests and returns a sequence of
        /// ConfirmationPathModel.
        /// </summary>
        Task<IEnumerable<ConfirmationPathModel>> GetConfirmationPathAsync(MailSettings mailSettings, List<ConfirmationPathRequest> activityKeyList, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a bool for the IMAP check rather than a message.
        /// </summary>
        Task<bool> CheckImapConnectionAsync(MailSettings mailSettings, System.Threading.CancellationToken cancellationToken = default);
    }
}
