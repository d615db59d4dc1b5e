/*
 * Queue operations addressed by queue name or item id on behalf of an agent: every method but the
 * last takes a required agentId, and GetQueueItemApiDataAsync takes it as an optional nullable
 * value.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IDataQueueHubService
{
    /// <summary>
    /// Takes the queue name where IDataQueueBaseService.EnqueueAsync takes a DataQueue entity.
    /// </summary>
    Task<KeyValuePair<long, string>> EnqueueAsync(string dataQueueName, DataQueueItemModelNew dataQueueItem, long agentId);
    Task<KeyValuePair<long, string>> EnqueueDraftAsync(PushDraftQueueItemModel queueItem, long agentId);
    /// <summary>
    /// As in the base service, the nullable pair allows a dequeue with no item.
    /// </summary>
    Task<KeyValuePair<long, string>?> DequeueAsync(string dataQueueName, DataQueueItemParameters parameters, long agentId, CancellationToken cancellationToken = default);
    Task ConfirmProcessFinishAsync(DataQueueItemConfirmModel model, long agentId);
    /// <summary>
    /// Works by item id and is asynchronous, whereas the base service's Cancel takes the item
    /// itself and returns void.
    /// </summary>
    Task CancelAsync(long dataQueueItemId, string comment, long agentId);
    Task SetCommentAsync(long dataQueueItemId, string comment, long agentId);
    Task UpdateAsync(DataQueueItem updatedDataQueueItem, long agentId);
    Task PostponeAsync(long dataQueueItemId, DateTime postponeDate, int? priority, long agentId);
    Task<QueueItemStatus> GetStatusAsync(long dataQueueItemId, long agentId);
    Task<List<QueueItemApiData>> GetByFiltersAsync(QueueItemsModelFilters modelFilters, long agentId);
    /// <summary>
    /// Both this lookup and the queue lookup return nullable results.
    /// </summary>
    Task<DataQueueItem?> GetByIdAsync(long dataQueueItemId, long agentId);
    Task<DataQueue?> GetQueueByNameAsync(string dataQueueName, long agentId);
    Task<QueueItemApiData?> GetQueueItemApiDataAsync(long dataQueueItemId, long? agentId = null);
}
