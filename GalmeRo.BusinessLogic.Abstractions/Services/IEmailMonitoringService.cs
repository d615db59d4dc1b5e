/*
 * Declares mail monitoring for an account by its id: reading one message from a named folder, with
 * a mark-as-read flag, an int period and filter parameters, and listing that account's folder
 * hierarchy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IEmailMonitoringService
    {
        Task<EmailMessageData> GetEmailMessageAsync(long mailAccountId, string mailFolderName, bool markAsRead, int period,
            List<EmailMonitoringFilterParameter> filterParameters, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// The account id is nullable here, unlike in GetEmailMessageAsync.
        /// </summary>
        Task<IEnumerable<string>> GetMailFolderHierarchyAsync(long? mailAccountId, System.Threading.CancellationToken cancellationToken = default);
    }
}
