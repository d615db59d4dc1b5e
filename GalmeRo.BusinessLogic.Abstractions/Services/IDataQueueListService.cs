/*
 * Data queue listing and CRUD: paged and streamed lists with the same filter and sorters, id-title
 * pairs optionally narrowed by access group, lookup by id, creation returning a long, update and
 * delete.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IDataQueueListService
{
    Task<ListItemsResult<DataQueueListItem>> ListAsync(DataQueueListFilter filter, ListSortingModel[] sorters, int skip, int take);
    IAsyncEnumerable<DataQueueListItem> StreamAsync(DataQueueListFilter filter, ListSortingModel[] sorters);
    /// <summary>
    /// Both parameters are optional: accessGroupId defaults to null and the token to default.
    /// </summary>
    Task<List<IdTitlePair>> ListAllDataQueuesAsync(long? accessGroupId = null, CancellationToken cancellationToken = default);
    Task<DataQueue> GetByIdAsync(long id);
    /// <summary>
    /// Create and edit use separate models, and only creation returns a long.
    /// </summary>
    Task<long> AddAsync(DataQueueModelCreate model);
    Task UpdateAsync(DataQueueModelEdit model);
    Task DeleteAsync(long id);
}
