/*
 * Looks up queues and queue items, counts items, enqueues new items, forwards change notifications
 * and updates stored items. Queue mechanics such as peek, enqueue, count, notify and apply-update
 * go to the base service, and entity loading goes to the database factory. Queue lookups run as a
 * freshly created system master user, while item lookup by id passes no custom user. An update
 * loads the stored item with its Queue inside a transaction, applies the incoming values and then
 * commits.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services;

public class DataQueuesWorkflowService : IDataQueuesWorkflowService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDataQueueBaseService _baseService;

    public DataQueuesWorkflowService(
        IMasterDatabaseFactory databaseFactory,
        IDataQueueBaseService baseService)
    {
        _databaseFactory = databaseFactory;
        _baseService = baseService;
    }

    public async Task<DataQueue?> GetQueueByIdAsync(long id)
    {
        // Runs under a system master user context rather than whatever user the factory uses by
        // default.
        var queue = await _databaseFactory.GetByIdAsync<DataQueue>(
            id: id,
            customUser: SystemMasterUser.Create());

        return queue;
    }

    public async Task<DataQueueItem?> GetQueueItemAsync(DataQueue queue, DataQueueItemParameters parameters, CancellationToken cancellationToken = default)
    {
        return await _baseService.PeekAsync(queue, parameters, cancellationToken);
    }

    public async Task<DataQueueItem?> GetQueueItemAsync(int id)
    {
        // No custom user is passed here, unlike the queue lookups, so the factory's default user
        // context applies.
        var queueItem = await _databaseFactory.GetByIdAsync<DataQueueItem>(id);

        return queueItem;
    }

    public async Task<int> GetQueueItemsCountAsync(long? queueId, string? reference = null, int? priority = null, string? comment = null)
    {
        return await _baseService.GetCountAsync(queueId, reference, priority, comment);
    }

    public async Task NotifyQueueItemChanged(long queueItemId, long queueId, QueueItemStatus status)
    {
        // The base service takes status before queue id, so the arguments are reordered here.
        await _baseService.NotifyQueueItemChangedAsync(queueItemId, status, queueId);
    }

    /// <summary>
    ///     Добавить элемент в очередь
    /// </summary>
    public async Task<KeyValuePair<long, string>> PushElementToQueueAsync(long queueId, DataQueueItemModelNew dataQueueItem)
    {
        // Throws for an unknown queue id, so enqueue is only reached with an existing queue.
        var queue = await GetDataQueueAsync(queueId);

        return await _baseService.EnqueueAsync(queue, dataQueueItem);
    }

    /// <summary>
    ///     Обновление элемента очереди
    /// </summary>
    public async Task UpdateQueueItem(DataQueueItem item)
    {
        // Loading, applying and committing share one transaction; the commit must stay inside the
        // callback, after Update, for the changes to persist.
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var dataQueueItem = await GetDataQueueItemAsync(db, item.Id);

            _baseService.Update(db, dataQueueItem, item);

            await db.CommitAsync();
        });
    }

    #region private methods

    private async Task<DataQueue> GetDataQueueAsync(long dataQueueId)
    {
        var dataQueue = await _databaseFactory.GetByIdOrThrowAsync<DataQueue>(
            id: dataQueueId,
            customUser: SystemMasterUser.Create());

        return dataQueue;
    }

    private async Task<DataQueueItem> GetDataQueueItemAsync(IMasterDataBase db, long dataQueueItemId)
    {
        var dataQueueItem = await db.GetByIdOrThrowAsync<DataQueueItem>(
            dataQueueItemId,
            thenInclude: QueryInclude<DataQueueItem>.Define(q => q.Include(i => i.Queue)));

        if (dataQueueItem is null)
        {
            throw new Exception($"Queue item with id '{dataQueueItemId}' is not found");
        }

        return dataQueueItem;
    }

    #endregion
}
