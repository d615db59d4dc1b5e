/*
 * Gives executing agents access to data queues and queue items by finding the queue or item,
 * checking the agent's rights on the queue's access group, and then handing the real work to the
 * base queue service. Item changes load the item inside a transaction, apply the base service
 * change, commit, and return the item. For confirm and cancel, a change notification is sent only
 * after that transaction has returned. Enqueue can create a missing queue by name when the new
 * item asks for it. A failed access check throws UnauthorizedAccessException before any queue work
 * is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Services
{
    public class DataQueueHubService : IDataQueueHubService
    {
        /// <summary>
        /// Used both for one-off queries and for transactional units of work; most calls here pass
        /// SystemMasterUser.Create() as the user, so per-agent rights are enforced only by the
        /// explicit access check.
        /// </summary>
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IDataQueueBaseService _baseService;
        private readonly IExecutingAgentAccessService _executingAgentAccessService;

        public DataQueueHubService(
            IMasterDatabaseFactory databaseFactory,
            IDataQueueBaseService baseService,
            IExecutingAgentAccessService executingAgentAccessService)
        {
            _databaseFactory = databaseFactory;
            _baseService = baseService;
            _executingAgentAccessService = executingAgentAccessService;
        }

        /// <summary>
        /// Put item in queue
        /// </summary>
        /// <param name="dataQueueName">DataQueue unique name</param>
        /// <param name="dataQueueItem">New DataQueueItem</param>
        /// <param name="agentId">Executing agent id</param>
        /// <returns>Key - DataQueueItemId, Value - OperationId(optional, for file io operation)</returns>
        public async Task<KeyValuePair<long, string>> EnqueueAsync(
            string dataQueueName,
            DataQueueItemModelNew dataQueueItem,
            long agentId)
        {
            // CreateNewQueue is a nullable bool and the check below only blocks creation when it
            // equals false, so null permits creation just like true.
            var queue = await EnsureQueueExistsAsync(dataQueueName, agentId, dataQueueItem.CreateNewQueue);
            return await _baseService.EnqueueAsync(queue, dataQueueItem);
        }

        public async Task<KeyValuePair<long, string>> EnqueueDraftAsync(
            PushDraftQueueItemModel queueItem,
            long agentId)
        {
            // The default createNewQueue of false means drafts can only go to queues that already
            // exist; a missing name throws ItemNotFoundException.
            var queue = await EnsureQueueExistsAsync(queueItem.QueueName, agentId);
            return await _baseService.EnqueueDraftAsync(queue, queueItem);
        }

        /// <summary>
        /// Get item from queue
        /// </summary>
        /// <param name="dataQueueName">DataQueue unique name</param>
        /// <param name="agentId">Executing agent id</param>
        /// <param name="parameters">Dequeue parameters</param>
        /// <returns>Key - DataQueueItemId, Value - OperationId(optional, for file io operation)</returns>
        public async Task<KeyValuePair<long, string>?> DequeueAsync(
            string dataQueueName,
            DataQueueItemParameters parameters,
            long agentId,
            CancellationToken cancellationToken = default)
        {
            // Dequeue never creates a queue, and the access check runs before any item is taken.
            var queue = await EnsureQueueExistsAsync(dataQueueName, agentId);
            return await _baseService.DequeueAsync(queue, parameters, cancellationToken);
        }

        /// <summary>
        /// Confirm process finished
        /// </summary>
        /// <param name="model">Confirm process info</param>
        /// <param name="agentId">Executing agent Id</param>
        public async Task ConfirmProcessFinishAsync(DataQueueItemConfirmModel model, long agentId)
        {
            // The transaction returns the modified item so that its Id, Status, queue id and
            // ErrorComment, as set by the base service, are available after commit.
            var dataQueueItems = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var dataQueueItem = await GetDataQueueItemAsync(db, model.DataQueueItemId, agentId);
                await _baseService.ConfirmProcessFinishAsync(db, dataQueueItem, model);
                await db.CommitAsync();
                return dataQueueItem;
            }, SystemMasterUser.Create());

            // Sent outside the transaction, after commit, so listeners are not told of a change
            // that might still roll back.
            await _baseService.NotifyQueueItemChangedAsync(dataQueueItems.Id, dataQueueItems.Status,
                dataQueueItems.DataQueueId, dataQueueItems.ErrorComment);
        }

        public async Task CancelAsync(long dataQueueItemId, string? comment, long agentId)
        {
            var dataQueueItems = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var dataQueueItem = await GetDataQueueItemAsync(db, dataQueueItemId, agentId);
                // Cancel is synchronous and only changes the tracked entity; the commit on the
                // next line is what saves it.
                _baseService.Cancel(dataQueueItem, comment);
                await db.CommitAsync();
                return dataQueueItem;
            }, SystemMasterUser.Create());

            await _baseService.NotifyQueueItemChangedAsync(dataQueueItems.Id, dataQueueItems.Status,
                dataQueueItems.DataQueueId, dataQueueItems.ErrorComment);
        }

        public async Task SetCommentAsync(long dataQueueItemId, string? comment, long agentId)
        {
            // Unlike confirm and cancel, a comment change sends no change notification.
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var dataQueueItem = await GetDataQueueItemAsync(db, dataQueueItemId, agentId);
                _baseService.SetComment(dataQueueItem, comment);
                await db.CommitAsync();
                return dataQueueItem;
            }, SystemMasterUser.Create());
        }

        public async Task UpdateAsync(
            DataQueueItem updatedDataQueueItem,
            long agentId)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // The stored item is loaded by the incoming item's Id, so access is checked
                // against the stored item's queue rather than anything set on the incoming object.
                var currentDataQueueItem = await GetDataQueueItemAsync(
                    db,
                    updatedDataQueueItem.Id,
                    agentId);
                _baseService.Update(
                    db,
                    currentDataQueueItem,
                    updatedDataQueueItem);
                await db.CommitAsync();
            }, SystemMasterUser.Create());
        }

        public async Task PostponeAsync(
            long dataQueueItemId,
            DateTime postponeDate,
            int? priority,
            long agentId)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // The item is loaded and access checked before the base service applies the new
                // date and optional priority in the same transaction.
                var dataQueueItem = await GetDataQueueItemAsync(db, dataQueueItemId, agentId);
                _baseService.Postpone(db, dataQueueItem, postponeDate, priority);
                await db.CommitAsync();
            }, SystemMasterUser.Create());
        }

        /// <summary>
        /// Get queue item status
        /// </summary>
        /// <param name="dataQueueItemId">DataQueueItem identifier</param>
        /// <param name="agentId">Executing agent Id</param>
        /// <returns>Queue item status</returns>
        public async Task<QueueItemStatus> GetStatusAsync(long dataQueueItemId, long agentId)
        {
            // Only a read; unlike the methods that change data, no user argument is passed to the
            // transaction here.
            var dataQueueItem = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                return await GetDataQueueItemAsync(db, dataQueueItemId, agentId);
            });

            return dataQueueItem.Status;
        }

        public async Task<List<QueueItemApiData>> GetByFiltersAsync(QueueItemsModelFilters modelFilters, long agentId)
        {
            // The queue is resolved by modelFilters.QueueId and access checked before the filter
            // query runs, so an unauthorized agent gets an exception rather than an empty list.
            var queue = await GetDataQueueAsync(agentId, modelFilters.QueueId);
            return await _baseService.GetByFiltersAsync(queue, modelFilters);
        }

        public async Task<QueueItemApiData> GetQueueItemApiDataAsync(long queueItemId, long? agentId = null)
        {
            // agentId may be null here and is passed through unchanged to the access check; this
            // overload also reads without an explicit transaction.
            var queue = await GetDataQueueItemAsync(queueItemId, agentId);
            return _baseService.GetQueueItemApiData(queue);
        }

        public async Task<DataQueueItem> GetByIdAsync(long dataQueueItemId, long agentId)
        {
            var dataQueueItem = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                return await GetDataQueueItemAsync(db, dataQueueItemId, agentId);
            });

            return dataQueueItem;
        }

        public async Task<DataQueue?> GetQueueByNameAsync(string dataQueueName, long agentId)
        {
            // Unlike EnsureQueueExistsAsync, an unknown name yields null instead of an exception,
            // and the access check applies only to a queue that was found.
            var dataQueue =
                await _databaseFactory.QuerySingleAsync<DataQueue>(
                    items => items.FirstOrDefaultAsync(p => p.Name == dataQueueName),
                    QueryInclude<DataQueue>.Define(b => b.Include(i => i.AccessGroup)),
                    SystemMasterUser.Create());

            if (dataQueue == null)
            {
                return null;
            }

            await CheckDataQueueAccessAsync(dataQueue, agentId);

            return dataQueue;
        }

        /// <summary>
        /// The AccessGroup include matters because the access check reads the queue's access group;
        /// createNewQueue of true or null lets an unknown name create a queue.
        /// </summary>
        private async Task<DataQueue> EnsureQueueExistsAsync(string queueName, long agentId, bool? createNewQueue = false)
        {
            var queue = await _databaseFactory.QuerySingleAsync<DataQueue>(
                items => items.FirstOrDefaultAsync(p => p.Name == queueName),
                QueryInclude<DataQueue>.Define(b => b.Include(i => i.AccessGroup)),
                SystemMasterUser.Create());

            // Example: name "orders" not found with createNewQueue false throws; with true or null
            // a new queue named "orders" is inserted and returned.
            if (queue == null)
            {
                if (createNewQueue == false)
                {
                    throw new ItemNotFoundException($"There is no queue named \"{queueName}\" in the system");
                }

                // Creation runs in its own transaction after the lookup, and the new queue is
                // returned straight from here, so the access check below never runs for it and
                // only Name is set.
                return await _databaseFactory.RunInTransactionAsync(async db =>
                {
                    queue = new DataQueue
                    {
                        Name = queueName
                    };

                    db.Insert(queue);
                    await db.CommitAsync();
                    return queue;
                }, SystemMasterUser.Create());
            }

            await CheckDataQueueAccessAsync(queue, agentId);

            return queue;
        }

        /// <summary>
        /// Loads by primary key with the access group included, then checks access before returning
        /// the queue.
        /// </summary>
        private async Task<DataQueue?> GetDataQueueAsync(long agentId, long dataQueueId)
        {
            var dataQueue = await _databaseFactory.GetByIdOrThrowAsync<DataQueue>(
                dataQueueId,
                QueryInclude<DataQueue>.Define(b => b.Include(i => i.AccessGroup)),
                SystemMasterUser.Create());

            await CheckDataQueueAccessAsync(dataQueue, agentId);
            return dataQueue;
        }

        private async Task<DataQueueItem> GetDataQueueItemAsync(
            IMasterDataBase db,
            long dataQueueItemId,
            long agentId)
        {
            // Queue is included because the access check below reads Queue.AccessGroupId; without
            // it Queue would not be loaded.
            var dataQueueItem = await db.GetByIdOrThrowAsync<DataQueueItem>(
                dataQueueItemId,
                QueryInclude<DataQueueItem>.Define(q => q
                    .Include(i => i.Queue)
                    .ThenInclude(i => i.AccessGroup)));

            if (dataQueueItem == null)
            {
                throw new Exception($"Queue item with id '{dataQueueItemId}' is not found");
            }

            await CheckDataQueueAccessAsync(dataQueueItem.Queue, agentId);

            return dataQueueItem;
        }

        /// <summary>
        /// Same lookup as the overload above, but it reads through the factory instead of a
        /// caller's transaction and accepts a null agentId.
        /// </summary>
        private async Task<DataQueueItem> GetDataQueueItemAsync(
            long dataQueueItemId,
            long? agentId)
        {
            var dataQueueItem = await _databaseFactory.GetByIdOrThrowAsync<DataQueueItem>(
                dataQueueItemId,
                QueryInclude<DataQueueItem>.Define(q => q
                    .Include(i => i.Queue)
                    .ThenInclude(i => i.AccessGroup)));

            if (dataQueueItem == null)
            {
                throw new Exception($"Queue item with id '{dataQueueItemId}' is not found");
            }

            await CheckDataQueueAccessAsync(dataQueueItem.Queue, agentId);

            return dataQueueItem;
        }

        /// <summary>
        /// The decision is left to the access service, given the agent id and the queue's
        /// AccessGroupId; a false result throws, so no caller gets back a queue or item that failed
        /// the check.
        /// </summary>
        private async Task CheckDataQueueAccessAsync(DataQueue dataQueue, long? agentId)
        {
            var hasAccess = await _executingAgentAccessService.CheckAsync(agentId, dataQueue.AccessGroupId);
            if (!hasAccess)
            {
                throw new UnauthorizedAccessException("Access to the queue is not authorized");
            }
        }
    }
}
