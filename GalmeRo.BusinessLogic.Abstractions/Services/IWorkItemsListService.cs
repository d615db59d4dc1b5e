/*
 * Lists work items with a filter and sorters, either paged with skip and take or as an async
 * stream, and fetches them by one id or a list of ids.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkItemsListService
    {
        Task<ListItemsResult<WorkItemListItem>> ListAsync(WorkItemFilter filter, ListSortingModel[] sorters, int skip, int take);
        Task<WorkItem?> GetByIdAsync(long id);
        Task<List<WorkItem>> GetByIdsAsync(List<long> ids);
        /// <summary>
        /// Uses the same filter and sorters as ListAsync but has no skip or take, so items arrive
        /// unpaged as they stream.
        /// </summary>
        IAsyncEnumerable<WorkItemListItem> StreamAsync(WorkItemFilter filter, ListSortingModel[] sorters);
    }
}
