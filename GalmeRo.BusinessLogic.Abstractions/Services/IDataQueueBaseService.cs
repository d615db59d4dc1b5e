/*
 * Core data queue item operations on a DataQueue entity: enqueue and draft enqueue returning a
 * long and string pair, dequeue and peek by parameters with cancellation, finish confirmation,
 * cancel, comment, update and postpone, counting, filtered lookup, API data projection and change
 * notification.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IDataQueueBaseService
{
    Task<KeyValuePair<long, string>> EnqueueAsync(DataQueue dataQueue, DataQueueItemModelNew dataQueueItem);
    Task<KeyValuePair<long, string>> EnqueueDraftAsync(DataQueue dataQueue, PushDraftQueueItemModel dataQueueItem);
    /// <summary>
    /// The nullable pair lets a dequeue return no item, which the enqueue methods' plain pair
    /// cannot express.
    /// </summary>
    Task<KeyValuePair<long, string>?> DequeueAsync(DataQueue dataQueue, DataQueueItemParameters parameters, CancellationToken cancellationToken = default);
    Task<DataQueueItem> PeekAsync(DataQueue queue, DataQueueItemParameters parameters, CancellationToken cancellationToken = default);
    /// <summary>
    /// This call, Update and Postpone take an IMasterDataBase from the caller, while Cancel and
    /// SetComment take none and return void.
    /// </summary>
    Task ConfirmProcessFinishAsync(IMasterDataBase db, DataQueueItem dataQueueItem, DataQueueItemConfirmModel model);
    void Cancel(DataQueueItem dataQueueItem, string comment);
    void SetComment(DataQueueItem dataQueueItem, string comment);
    void Update(IMasterDataBase db, DataQueueItem savedDataQueueItem, DataQueueItem newDataQueueItem);
    /// <summary>
    /// priority is nullable, so a postpone can leave it unset.
    /// </summary>
    void Postpone(IMasterDataBase db, DataQueueItem dataQueueItem, DateTime postponeDate, int? priority);
    /// <summary>
    /// Every filter is optional: queueId is nullable and the rest default to null.
    /// </summary>
    Task<int> GetCountAsync(long? queueId, string? reference = null, int? priority = null, string? comment = null);
    Task<List<QueueItemApiData>> GetByFiltersAsync(DataQueue dataQueue, QueueItemsModelFilters modelFilters);
    Task<QueueItemApiData?> GetQueueItemApiDataAsync(long queueItemId);
    QueueItemApiData GetQueueItemApiData(DataQueueItem queueItem);
    /// <summary>
    /// errorComment and time default to null when omitted.
    /// </summary>
    Task NotifyQueueItemChangedAsync(long queueItemId, QueueItemStatus status, long dataQueueId, string? errorComment = null, DateTime? time = null);
}
