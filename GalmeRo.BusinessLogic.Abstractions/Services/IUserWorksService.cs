/*
 * Starts work from a WorkLaunchModel, stops or soft stops work by work definition id or work item
 * id, and cancels a single work item.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Work;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserWorksService
    {
        Task<HandleWorkStartResult> StartWorkAsync(WorkLaunchModel workLaunchModel, CancellationToken cancellationToken);
        Task StopAsync(long workDefinitionId);
        Task StopWorkItemAsync(long workItemId);
        Task SoftStopWorkAsync(long workDefinitionId);
        Task SoftStopWorkItemAsync(long workItemId);
        Task CancelWorkItemAsync(long workItemId);
    }
}
