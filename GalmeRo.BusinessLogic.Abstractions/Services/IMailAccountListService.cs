/*
 * Declares mail account listing in paged and streamed form, fetching by id, CRUD, default-account
 * handling, and a map of processes that depend on an account.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Mail account CRUD and lookup; NotSet as the protocol default means no protocol restriction.
    /// </summary>
    public interface IMailAccountListService
    {
        Task<List<MailAccountSettings>> GetAllAsync(MailProtocols mailProtocol = MailProtocols.NotSet);
        /// <summary>
        /// Uses the same optional protocol parameter as GetAllAsync.
        /// </summary>
        Task<List<MailAccountSettings>> GetNotUsedAsync(MailProtocols mailProtocol = MailProtocols.NotSet);
        Task<ListItemsResult<MailAccountListItem>> ListAsync(MailAccountListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take);
        IAsyncEnumerable<MailAccountListItem> StreamAsync(MailAccountListFilter filter, ListSortingModel[] sorters);
        Task<MailAccountSettings> GetByIdAsync(long id);

        /// <summary>
        /// A second by-id lookup beside GetByIdAsync; callers choose between them by how a missing
        /// id should be handled.
        /// </summary>
        Task<MailAccountSettings> GetByIdOrThrowAsync(long id);
        /// <summary>
        /// Create returns the new account's long id.
        /// </summary>
        Task<long> CreateAsync(MailAccountSettings settings);
        Task UpdateAsync(MailAccountSettings settings);
        Task DeleteAsync(long id);

        Task<MailAccountSettings> GetDefaultAsync();
        /// <summary>
        /// Returns string values keyed by long ids for the given mail account.
        /// </summary>
        Task<Dictionary<long, string>> ListDependentProcessesAsync(long mailAccountId);
        /// <summary>
        /// Takes an account id; GetDefaultAsync is the matching read.
        /// </summary>
        Task SetDefaultAsync(long id);
    }
}
