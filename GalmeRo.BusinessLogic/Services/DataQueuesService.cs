/*
 * Exposes data-queue operations over a database factory. Queues are looked up or created by name,
 * and items are pushed, dequeued, confirmed, cancelled, commented, postponed and retried, while
 * drafts are promoted to new items. Most changes open a transaction through the factory, load the
 * item with its queue and access group, hand the entity to the base queue service for the actual
 * change, and commit. Confirm and cancel then send a change notification built from the committed
 * item's id, status, queue id and error comment. The current request's "target" claim decides how
 * a missing item is reported.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Npgsql;

using Master.Common;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using System.Collections.Generic;
using System.Security.Claims;


namespace GalmeRo.BusinessLogic.Services
{
    public class DataQueuesService : IDataQueuesService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IMasterLockProvider _masterLockProvider;
        /// <summary>
        /// Source of the current time that postpone and deadline dates are compared against.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Does the queue-specific work (enqueue, dequeue, update, confirm, cancel, notify,
        /// filtering); this class resolves queues and items around it and wraps the calls in
        /// transactions.
        /// </summary>
        private readonly IDataQueueBaseService _baseService;

        public DataQueuesService(
            IMasterDatabaseFactory databaseFactory,
            IHttpContextAccessor httpContextAccessor,
            IMasterLockProvider masterLockProvider,
            IDateTimeProvider dateTimeProvider,
            IDataQueueBaseService baseService)
        {
            _databaseFactory = databaseFactory;
            _httpContextAccessor = httpContextAccessor;
            _masterLockProvider = masterLockProvider;
            _dateTimeProvider = dateTimeProvider;
            _baseService = baseService;
        }

        // ──────────────────────────────
        // Queue control
        // ──────────────────────────────

        public async Task<DataQueue?> GetQueueByIdAsync(long id)
        {
            return await _databaseFactory.GetByIdAsync<DataQueue>(id);
        }

        /// <summary>
        /// Throwing lookup by exact name with the access group loaded; GetQueueIdByNameAsync builds
        /// on it.
        /// </summary>
        public async Task<DataQueue?> GetQueueByNameAsync(string name)
        {
            return await _databaseFactory.QuerySingleOrThrowAsync<DataQueue>(async queues =>
                    await queues.FirstOrDefaultAsync(p => p.Name == name),
                QueryInclude<DataQueue>.Define(x => x.Include(i => i.AccessGroup))
            );
        }

        /// <summary>
        /// Same query and include as the throwing lookup but run through QuerySingleAsync, for
        /// callers that handle an absent queue themselves.
        /// </summary>
        public async Task<DataQueue?> GetQueueByNameOrDefaultAsync(string name)
        {
            return await _databaseFactory.QuerySingleAsync<DataQueue>(queues =>
                    queues.FirstOrDefaultAsync(p => p.Name == name),
                QueryInclude<DataQueue>.Define(x => x.Include(i => i.AccessGroup))
            );
        }

        /// <summary>
        /// Reads the first claim of type "target" from the current user; the result is null when
        /// there is no HTTP context or no such claim.
        /// </summary>
        private Claim? GetTargetClaim()
        {
            return _httpContextAccessor.HttpContext?.User.Claims.FirstOrDefault(f => f.Type == "target");
        }


        // ──────────────────────────────
        // Queue item management
        // ──────────────────────────────

        public async Task<KeyValuePair<long, string>> PushElementToQueue(string queueName, DataQueueItemModelNew dataQueueItem)
        {
            // The queue is created on the fly only when the item's CreateNewQueue flag is true.
            var queue = await EnsureQueueExistsAsync(queueName, dataQueueItem.CreateNewQueue);
            return await _baseService.EnqueueAsync(queue, dataQueueItem);
        }

        /// <summary>
        /// Resolves a queue by exact name. A null flag counts as false, so a missing queue throws
        /// ItemNotFoundException unless creation was asked for explicitly. Unlike the public name
        /// lookups, the access group is not included.
        /// </summary>
        private async Task<DataQueue?> EnsureQueueExistsAsync(string queueName, bool? createNewQueue = false)
        {
            var queue = await _databaseFactory
                .QuerySingleAsync<DataQueue>(items =>
                    items.FirstOrDefaultAsync(p => p.Name == queueName));

            if (queue != null) return queue;
            if (!(createNewQueue ?? false))
            {
                throw new ItemNotFoundException($"There is no queue named \"{queueName}\" in the system");
            }

            // A new queue gets only its Name set and is committed before it is returned, so the
            // enqueue that follows works against a stored queue.
            return await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var newQueue = new DataQueue() { Name = queueName };
                db.Insert(newQueue);
                await db.CommitAsync();
                return newQueue;
            });
        }

        public async Task<KeyValuePair<int, string>?> GetElementFromQueue(string queueName, DataQueueItemParameters parameters, CancellationToken cancellationToken = default)
        {
            // Priority is validated before any database access.
            ThrowExceptionIfPriorityStatusIncorrect(parameters.Priority);

            // Dequeuing passes no creation flag, so an unknown queue name throws instead of
            // creating a queue.
            var queue = await EnsureQueueExistsAsync(queueName);
            var dequeueResult = await _baseService.DequeueAsync(queue, parameters, cancellationToken);
            
            // The base service returns a long key, which is cast to int for this method's result;
            // a null dequeue result stays null.
            return dequeueResult != null 
                ? new KeyValuePair<int, string>((int)dequeueResult.Value.Key, dequeueResult.Value.Value)
                : null;
        }


        public async Task UpdateQueueItem(DataQueueItem item)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // The stored item is loaded inside the transaction, and the incoming item serves
                // only as the source of the changes passed to Update.
                var existingItem = await GetDataQueueItemAsync(db, item.Id);
                _baseService.Update(db, existingItem, item);
                await db.CommitAsync();
            });
        }

        public async Task<DataQueueItem?> GetQueueItemAsync(int id)
        {
            return await _databaseFactory.GetByIdOrThrowAsync<DataQueueItem>(id);
        }

        public async Task ConfirmQueueItemProcessFinish(DataQueueItemConfirmModel model)
        {
            // Read before the transaction so the not-found branch can pick its exception type.
            var targetClaim = GetTargetClaim();

            var transactionResult = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var queueItem = await db.GetByIdOrThrowAsync<DataQueueItem>(model.DataQueueItemId,
                    QueryInclude<DataQueueItem>.Define(q => q.Include(i => i.Queue).ThenInclude(i => i.AccessGroup)));

                // With a target claim the caller gets ItemNotFoundException; without one a plain
                // Exception is thrown.
                if (queueItem == null)
                {
                    if (targetClaim != null)
                    {
                        throw new ItemNotFoundException($"Queue item with id '{model.DataQueueItemId}' not found");
                    }
                    throw new Exception($"Queue item with id '{model.DataQueueItemId}' is not found");
                }

                await _baseService.ConfirmProcessFinishAsync(db, queueItem, model);
                await db.CommitAsync();
                return queueItem;
            });

            // Notification runs only after the transaction has returned, so it reports the
            // committed status and error comment.
            await _baseService.NotifyQueueItemChangedAsync(transactionResult.Id, transactionResult.Status,
                transactionResult.DataQueueId, transactionResult.ErrorComment);
        }

        public async Task CancelQueueItem(int id, string comment)
        {
            var transactionResult = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var queueItem = await GetDataQueueItemAsync(db, id);
                _baseService.Cancel(queueItem, comment);
                await db.CommitAsync();
                return queueItem;
            });

            // As with confirmation, listeners are told only after the commit.
            await _baseService.NotifyQueueItemChangedAsync(transactionResult.Id, transactionResult.Status,
                transactionResult.DataQueueId, transactionResult.ErrorComment);
        }

        public async Task<QueueItemStatus?> GetQueueItemStatus(int id)
        {
            var targetClaim = GetTargetClaim();

            var dataQueueItem = await _databaseFactory
                .GetByIdOrThrowAsync<DataQueueItem>(id, QueryInclude<DataQueueItem>.Define(q => q.Include(i => i.Queue).ThenInclude(i => i.AccessGroup)));

            if (dataQueueItem == null)
            {
                // For a target claim other than "hub", a missing item becomes a 404 response with
                // a null result; a "hub" claim or no claim throws. HttpContext is present here
                // because the claim was read from it.
                if (targetClaim != null && targetClaim.Value != "hub")
                {
                    _httpContextAccessor.HttpContext!.Response.StatusCode = StatusCodes.Status404NotFound;
                    return null;
                }
                throw new Exception($"Queue item with id '{id}' is not found");
            }

            return dataQueueItem.Status;
        }

        public async Task<List<QueueItemApiData>> GetQueueItemsByFilters(QueueItemsModelFilters filters)
        {
            // Resolving the queue by id first makes an unknown QueueId fail before any filtering.
            var dataQueue = await GetDataQueueAsync(filters.QueueId);
            return await _baseService.GetByFiltersAsync(dataQueue, filters);
        }

        public async Task RetryTimedOutItem(int itemId, DateTime? postponeDate, DateTime? deadlineDate)
        {
            // Dates are checked first, so a past date rejects the retry before any lookup.
            ThrowExceptionIfPostponeAndTimedOutDateIncorrect(postponeDate, deadlineDate);

            // Only an item with this id that is in TimedOut status matches; an item in any other
            // status is reported as not found.
            var item = await _databaseFactory
                .QuerySingleOrThrowAsync<DataQueueItem>(
                    async item => await item.FirstOrDefaultAsync(f => f.Status == QueueItemStatus.TimedOut && f.Id == itemId),
                    QueryInclude<DataQueueItem>.Define(q => q.Include(i => i.Queue).ThenInclude(i => i.AccessGroup)));

            if (item == null)
            {
                throw new ItemNotFoundException($"Timed out queue item with id '{itemId}' is not found");
            }

            // The retry pushes a new item into the same queue by name. It copies data, priority,
            // comment, reference, input data, table and SLA total and uses the new dates; the
            // timed-out item itself is not changed here.
            await PushElementToQueue(
                item.Queue.Name,
                new DataQueueItemModelNew(
                    item.Data,
                    item.Priority,
                    postponeDate,
                    deadlineDate,
                    item.Comment,
                    item.Reference,
                    null,
                    item.InputData,
                    item.Table,
                    false,
                    item.SlaTotal)
            );
        }

        public async Task<QueueItemApiData> GetQueueItemApiDataAsync(long queueItemId)
        {
            return await _baseService.GetQueueItemApiDataAsync(queueItemId);
        }

        public async Task SetCommentForElement(int itemId, string comment)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var queueItem = await GetDataQueueItemAsync(db, itemId);
                _baseService.SetComment(queueItem, comment);
                await db.CommitAsync();
                return queueItem;
            });
        }

        public async Task PostponeElement(long itemId, DateTime postponeDate, int? priority)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Loaded on the transaction's handle, so the postpone (priority may be null) and
                // the commit go through the same handle.
                var queueItem = await GetDataQueueItemAsync(db, itemId);
                _baseService.Postpone(db, queueItem, postponeDate, priority);
                await db.CommitAsync();
            });
        }

        public async Task<KeyValuePair<long, string>> PushDraftElementToQueue(PushDraftQueueItemModel dataQueueItem)
        {
            // No creation flag is passed, so drafts can go only into queues that already exist.
            var queue = await EnsureQueueExistsAsync(dataQueueItem.QueueName);
            return await _baseService.EnqueueDraftAsync(queue, dataQueueItem);
        }

        /// <summary>
        /// Each date given is converted to UTC and must not be earlier than the provider's Now; a
        /// date equal to Now passes and null dates are skipped. The deadline is checked first, so
        /// when both dates are past, the deadline message is thrown.
        /// </summary>
        private void ThrowExceptionIfPostponeAndTimedOutDateIncorrect(DateTime? postponeDate, DateTime? deadlineDate)
        {
            if (deadlineDate.HasValue)
            {
                if (deadlineDate.Value.ToUniversalTime() < _dateTimeProvider.Now)
                {
                    throw new BusinessLogicException($"Deadline date must be later than the current date");
                }
            }
            if (postponeDate.HasValue)
            {
                if (postponeDate.Value.ToUniversalTime() < _dateTimeProvider.Now)
                {
                    throw new BusinessLogicException($"Postpone date must be later than the current date");
                }
            }
        }

        public async Task ChangeElementStatusFromDraftToNewAsync(int queueItemId, Dictionary<string, object?> Data)
        {
            // The Draft status is checked on a read outside the transaction, and the item is read
            // again inside it for the update.
            var queueItem = await _databaseFactory.GetByIdOrThrowAsync<DataQueueItem>(queueItemId);

            if (queueItem == null)
            {
                throw new ItemNotFoundException($"QueueItem with id not found");
            }
            if (queueItem.Status != QueueItemStatus.Draft)
            {
                throw new BusinessLogicException("Element must be in status 'Draft'");
            }

            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var queueItemToUpdate = await db.GetByIdAsync<DataQueueItem>(queueItemId);
                // Input data is replaced from the supplied dictionary and the status moves from
                // Draft to New, and both changes are committed together.
                queueItemToUpdate!.UpdateInputData(Data);
                queueItemToUpdate.Status = QueueItemStatus.New;
                await db.CommitAsync();
            });
        }

        public async Task<long?> GetQueueIdByNameAsync(string name)
        {
            var dataQueue = await GetQueueByNameAsync(name);
            // The result is null only if the throwing lookup returns null.
            return dataQueue?.Id;
        }

        // ──────────────────────────────
        // Private helpers
        // ──────────────────────────────

        private async Task<DataQueue> GetDataQueueAsync(long dataQueueId)
        {
            return await _databaseFactory.GetByIdOrThrowAsync<DataQueue>(dataQueueId);
        }

        /// <summary>
        /// Loads an item with its queue and access group on the caller's database handle, the same
        /// handle the caller commits afterwards.
        /// </summary>
        private async Task<DataQueueItem> GetDataQueueItemAsync(IMasterDataBase db, long dataQueueItemId)
        {
            var dataQueueItem = await db.GetByIdOrThrowAsync<DataQueueItem>(dataQueueItemId,
                QueryInclude<DataQueueItem>.Define(q => q.Include(i => i.Queue)
                    .ThenInclude(i => i.AccessGroup)));
            if (dataQueueItem == null)
            {
                throw new Exception($"Queue item with id '{dataQueueItemId}' is not found");
            }

            await _databaseFactory.GetByIdOrThrowAsync<DataQueue>(dataQueueItem.Queue.Id);
            return dataQueueItem;
        }

        /// <summary>
        /// Accepts null or a value from 0 to 2 inclusive; for example 3 or -1 throws, while null
        /// passes.
        /// </summary>
        private static void ThrowExceptionIfPriorityStatusIncorrect(int? priorityStatus)
        {
            if (priorityStatus != null &&
                (priorityStatus < 0 ||
                 priorityStatus > 2))
            {
                throw new Exception("Priority should not be less than 0 and more than 2");
            }
        }
    }
}
