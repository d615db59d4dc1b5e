/*
 * Queue item browsing and maintenance: paged listing and unpaged streaming, item lookup with or
 * without attachment, status, a check for new items, cancel, listing by queue, three clone
 * overloads, a reference presence test, and prepare steps for clone and cancel.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IDataQueueItemsService
{
    /// <summary>
    /// skip and take page the result; StreamAsync takes the same filter and sorters without paging.
    /// </summary>
    Task<ListItemsResult<DataQueueDetailsListItem>> ListAsync(DataQueueDetailsListFilter filter, ListSortingModel[] sorters, int skip, int take);
    IAsyncEnumerable<DataQueueDetailsListItem> StreamAsync(DataQueueDetailsListFilter filter, ListSortingModel[] sorters);
    Task<DataQueueItem> GetQueueItemAsync(long id);
    Task<DataQueueItem> GetItemWithAttachmentAsync(long id);
    Task<QueueItemStatus> GetQueueItemStatus(long id);
    Task<bool> NewQueueItemExistsAsync(long dataQueueId);
    /// <summary>
    /// comment defaults to an empty string when omitted.
    /// </summary>
    Task CancelQueueItem(long id, string comment = "");
    Task<List<DataQueueItem>> ListQueueItemsByQueueIdAsync(long queueId);
    /// <summary>
    /// Three overloads take an id, a clone model or a V2 clone model; only the V2 form returns a
    /// long.
    /// </summary>
    Task CloneQueueItemAsync(long toCloneItemId);
    Task CloneQueueItemAsync(DataQueueItemModelClone cloneItemModel);
    Task<long> CloneQueueItemAsync(DataQueueItemModelCloneV2 cloneItemModel);
    /// <summary>
    /// Takes the queue id, the reference and a list of item statuses, and returns a bool.
    /// </summary>
    Task<bool> IsReferenceAlreadyPresentAsync(long queueId, string reference, List<QueueItemStatus> statuses);
    Task PrepareCloneQueueItemAsync(long toCloneItemId);
    Task PrepareCancelQueueItemAsync(int id);
}
