/*
 * Declares host listing in paged and streamed form, plus fetch by id, create, update, delete, and
 * token lookup by key.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Host;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IHostListService
    {
        Task<ListItemsResult<HostListItem>> ListAsync(HostListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take);

        Task<HostModelEdit> GetByIdAsync(long hostId);

        /// <summary>
        /// Returns a nullable long, so creation may yield no id.
        /// </summary>
        Task<long?> CreateAsync(HostModelNew model);

        /// <summary>
        /// Update and delete share HostUpdateResult as their return type.
        /// </summary>
        Task<HostUpdateResult> UpdateAsync(HostModelEdit model);

        Task<HostUpdateResult> DeleteByIdAsync(long hostId);

        /// <summary>
        /// Tokens are looked up by a Guid key, not by the long host id.
        /// </summary>
        Task<HostTokenModel> GetTokenAsync(System.Guid key);
        IAsyncEnumerable<HostListItem> StreamAsync(HostListFilter filter, ListSortingModel[] sorters);
    }
}
