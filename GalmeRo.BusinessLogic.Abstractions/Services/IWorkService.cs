/*
 * Coordinates work items: adding them to a data queue and reading current items and statuses. It
 * also covers the start steps, from launch through preparation and sending to the agent, and stops
 * by definition or item. Finishing, timeout handling, reset and change notification complete the
 * set.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkService
    {
        /// <summary>
        /// Vytvoření konkrétních <see cref="WorkItem"/> pro práci s datovou frontou(<see cref="WorkQueue"/>) a navázání je na konkrétní definici práce <see cref="WorkDefinition"/>.
        /// </summary>
        /// <param name="model">Workload model</param>
        /// <returns>Vytvořené úlohy na zpracování</returns>
        Task<List<long>> AddItemsToWorkQueue(WorkItemsForDataQueueModelCreate model, CancellationToken cancellationToken);
        /// <summary>
        /// The cancellation token defaults to none, and the result is nullable.
        /// </summary>
        Task<WorkItem?> GetActualWorkItemAsync(long workDefinitionId, CancellationToken cancellationToken = default);
        Task<long[]> GetAllExecutingWorkDefinitionIds();

        Task<HandleWorkStartResult> HandleWorkStartAsync(WorkLaunchModel workLaunchModel, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a caller's IMasterDataBase and returns a WorkItemLaunchModel, the model type also
        /// taken by AfterTaskStarting, SendStartToAgentAsync and ResetWorkItemAsync.
        /// </summary>
        Task<WorkItemLaunchModel> PrepareStartAsync(IMasterDataBase db, WorkItemLaunchModel workItemLaunchModel);
        Task AfterTaskStarting(WorkItemLaunchModel workItemLaunchModel);
        /// <summary>
        /// sentParameters is nullable, and the bool result reports the outcome of the send.
        /// </summary>
        Task<bool> SendStartToAgentAsync(WorkItemLaunchModel workLaunchModel, string? sentParameters);
        Task ResendWorkToAgentAsync(long agentId);

        /// <summary>
        /// The hard and soft stop pair exists both per work definition and per work item.
        /// </summary>
        Task StopAsync(long workDefinitionId);
        Task SoftStopWorkAsync(long workDefinitionId);
        Task StopWorkItemAsync(long workItemId);
        Task SoftStopWorkItemAsync(long workItemId);

        Task SetClientVersionAsync(long workItemId, string version);

        /// <summary>
        /// Takes the same WorkItemFinishModel as FinishWorkAsync, but only FinishWorkAsync returns
        /// a result.
        /// </summary>
        Task WriteRobotFinishedAsync(WorkItemFinishModel model);

        Task<WorkItemFinishResult> FinishWorkAsync(WorkItemFinishModel model);
        Task FinishTimedOutItemsAsync();
        Task ResetWorkItemAsync(WorkItemLaunchModel workItemLaunchModel);

        Task NotifyWorkItemsChangedAsync();
        Task NotifyWorkItemChangeAsync(WorkItem workItem);
        Task SendStopToAgentAsync(WorkItem workItem);

        Task<WorkStatus> GetActualWorkItemStatusAsync(WorkDefinition workDefinition, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a nullable WorkItem for the given id.
        /// </summary>
        Task<WorkItem?> SetStatusInTimedOutAsync(long id);
    }
}
