using GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Work item counting, creation and completion.
    /// </summary>
    public interface IWorkItemsService
    {
        /// <summary>
        /// Calculates the number of WorkItems based on the specified filter, including their relations.
        /// </summary>
        /// <param name="filter">The filter used to count the items.</param>
        /// <returns>The number of items that match the filter.</returns>
        Task<int> CountItemsAsync(WorkQueueItemsFilter filter);

        /// <summary>
        /// Returns null when the agent runs no item.
        /// </summary>
        Task<WorkItem?> GetExecutingItemByAgentAsync(long agentId);
        /// <summary>
        /// Closes items whose work definition was deleted.
        /// </summary>
        Task FinishItemsWithDeletedDefinitionAsync();

        /// <summary>
        /// Completes the items inside the caller's context; the same date and comment apply to
        /// each.
        /// </summary>
        Task CompleteWorkItemsAsync(IMasterDataBase db, IEnumerable<WorkItem> workItems, DateTime date, string comment = "");

        Task<WorkItem> CreateAsync(WorkItemModelCreate model);
    }
}
