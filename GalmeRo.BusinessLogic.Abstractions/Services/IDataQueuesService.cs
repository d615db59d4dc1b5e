/*
 * Declares the contract for named data queues and their items. Items enter directly or as drafts,
 * are taken for processing with cancellation support, and can then be postponed, retried,
 * cancelled, commented, updated or confirmed as finished. Queues can be looked up by id or name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IDataQueuesService
    {
        Task ConfirmQueueItemProcessFinish(DataQueueItemConfirmModel model);

        /// <summary>
        /// The nullable return allows for no pair at all, so callers must check for null before
        /// reading the int key and string value.
        /// </summary>
        Task<KeyValuePair<int, string>?> GetElementFromQueue(string queueName, DataQueueItemParameters parameters,
            System.Threading.CancellationToken cancellationToken = default);

        Task<DataQueue> GetQueueByIdAsync(long id);
        /// <summary>
        /// For a null result on a missing name, the documented choice is
        /// GetQueueByNameOrDefaultAsync below.
        /// </summary>
        Task<DataQueue> GetQueueByNameAsync(string name);

        /// <summary>
        /// Retrieves a queue by name without throwing an exception if it doesn't exist.
        /// </summary>
        /// <param name="name">Queue name.</param>
        /// <returns>The queue, or <c>null</c> if not found.</returns>
        Task<DataQueue> GetQueueByNameOrDefaultAsync(string name);

        Task<QueueItemApiData> GetQueueItemApiDataAsync(long queueItemId);

        /// <summary>
        /// This lookup takes an int id, while GetQueueItemApiDataAsync and PostponeElement take
        /// long, so callers may need to convert.
        /// </summary>
        Task<DataQueueItem> GetQueueItemAsync(int id);

        Task<List<QueueItemApiData>> GetQueueItemsByFilters(QueueItemsModelFilters modelFilters);
        Task PostponeElement(long itemId, System.DateTime postponeDate, int? priority);

        /// <summary>
        /// Returns a long key with a string, whereas GetElementFromQueue returns an int key.
        /// </summary>
        Task<KeyValuePair<long, string>> PushElementToQueue(string queueName, DataQueueItemModelNew dataQueueItem);
        
        /// <summary>
        /// Both dates are nullable, so either can be omitted.
        /// </summary>
        Task RetryTimedOutItem(int itemId, System.DateTime? postponeDate, System.DateTime? deadlineDate);
        Task SetCommentForElement(int itemId, string comment);
        Task UpdateQueueItem(DataQueueItem item);

        /// <summary>
        /// The comment defaults to an empty string when omitted.
        /// </summary>
        Task CancelQueueItem(int id, string comment = "");
        /// <summary>
        /// The nullable status lets the call report no status for an id.
        /// </summary>
        Task<QueueItemStatus?> GetQueueItemStatus(int id);

        Task<KeyValuePair<long, string>> PushDraftElementToQueue(PushDraftQueueItemModel queueItem);
        /// <summary>
        /// Data maps names to untyped objects, so value types are not checked at compile time.
        /// </summary>
        Task ChangeElementStatusFromDraftToNewAsync(int queueItemId, Dictionary<string, object> Data);

        /// <summary>
        /// Retrieves queue ID by its name.
        /// </summary>
        /// <param name="name">Queue name.</param>
        /// <returns>Queue ID, or null if not found.</returns>
        Task<long?> GetQueueIdByNameAsync(string name);
    }
}
