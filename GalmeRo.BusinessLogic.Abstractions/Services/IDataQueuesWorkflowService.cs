using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Queue operations addressed by queue entity or id rather than by name, including change
    /// notification.
    /// </summary>
    public interface IDataQueuesWorkflowService
    {
        Task<DataQueue> GetQueueByIdAsync(long id);

        /// <summary>
        /// Gets a queue item based on the importance, status, and date criteria defined in config parameters.
        /// </summary>
        /// <param name="queue">DataQueue.</param>
        /// <param name="parameters">DataQueueItemParameters.</param>
        /// <param name="cancellationToken">CancellationToken used to propagate notifications when operations are cancelled.</param>
        /// <returns>DataQueueItem.</returns>
        Task<DataQueueItem> GetQueueItemAsync(DataQueue queue, DataQueueItemParameters parameters, System.Threading.CancellationToken cancellationToken = default);

        Task<DataQueueItem> GetQueueItemAsync(int id);

        /// <summary>
        /// A null queue id and null filters leave the count unrestricted by those criteria.
        /// </summary>
        Task<int> GetQueueItemsCountAsync(long? queueId, string reference = null, int? priority = null, string comment = null);

        /// <summary>
        /// Carries the queue id as well as the item id so listeners can be told which queue
        /// changed.
        /// </summary>
        Task NotifyQueueItemChanged(long queueItemId, long queueId, QueueItemStatus status);

        Task<KeyValuePair<long, string>> PushElementToQueueAsync(long queueId, DataQueueItemModelNew dataQueueItem);

        Task UpdateQueueItem(DataQueueItem item);
    }
}
