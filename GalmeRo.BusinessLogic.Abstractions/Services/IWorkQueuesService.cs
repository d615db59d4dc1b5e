/*
 * Manages work queues. Queues are listed paged or streamed, read, created, updated and deleted.
 * The service also lists task queue items by status and checks whether a task exists.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkQueuesService
    {
        /// <summary>
        /// skip and take are long here, not int as in the other list services.
        /// </summary>
        Task<ListItemsResult<WorkQueueListItem>> ListAsync(WorkQueueListFilter filter, ListSortingModel[] sorters, long skip, long take);

        IAsyncEnumerable<WorkQueueListItem> StreamAsync(WorkQueueListFilter filter, ListSortingModel[] sorters);

        Task<WorkQueueModel?> GetAsync(long id);

        Task<long> CreateAsync(WorkQueueModelNew model);

        Task UpdateAsync(WorkQueueModelEdit model);

        Task DeleteAsync(long id);

        /// <summary>
        /// Task ids are int, unlike the long queue ids. statusArray gives the TaskQueueItemStatus
        /// values to match, and taskId is optional, defaulting to null.
        /// </summary>
        Task<IEnumerable<TaskQueueItemModelApiProjection>> ListTaskQueueItemsByStatusesAsync(int taskQueueId, IEnumerable<TaskQueueItemStatus> statusArray, int? taskId = null);

        Task<bool> TaskExistsAsync(int taskId);
    }
}
