using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.Common.Services.Abstractions;

/// <summary>
/// Paged listing and full export over the same filter and sort inputs.
/// </summary>
public interface IWorkItemLogListService
{
    /// <summary>
    /// Get a page of work item log rows along with total count.
    /// </summary>
    Task<ListItemsResult<WorkItemLogListItem>> ListAsync(
              WorkItemLogListFilter filter,
              ListSortingModel[] sorters,
              int skip,
              int take);

    /// <summary>
    /// Stream work item log rows one-by-one without loading the full result set into memory.
    /// </summary>
    IAsyncEnumerable<WorkItemLogListItem> StreamAsync(
        WorkItemLogListFilter filter,
           ListSortingModel[] sorters);
}
