/*
 * Declares a paged list, an unpaged stream and a fetch by id for host facade items; the fetch
 * returns the editable host model.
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
    public interface IHostFacadeListService
    {
        /// <summary>
        /// Sorters is an array of sorting models, and skip and take bound the page.
        /// </summary>
        Task<ListItemsResult<HostFacadeListItem>> ListAsync(HostFacadeListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take);

        Task<HostModelEdit> GetByIdAsync(long hostId);
        /// <summary>
        /// Takes the same filter and sorters as ListAsync but no paging, returning an async
        /// sequence.
        /// </summary>
        IAsyncEnumerable<HostFacadeListItem> StreamAsync(HostFacadeListFilter filter, ListSortingModel[] sorters);
    }
}
