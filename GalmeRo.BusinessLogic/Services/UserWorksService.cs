/*
 * Forwards work launch and stop requests to the injected work service on behalf of the current
 * user. It adds nothing except assigning the user when work starts and a Canceled status on
 * cancel. Each method awaits a single call to the work service.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Service for launching work only
/// </summary>
public class UserWorksService(
    IMasterUser currentUser,
    IWorkService workService) : IUserWorksService
{
    public async Task<HandleWorkStartResult> StartWorkAsync(WorkLaunchModel workLaunchModel, CancellationToken cancellationToken)
    {
        // This overwrites any user the caller set on the model, so the launch is attributed to the
        // injected current user.
        workLaunchModel.User = currentUser;
        return await workService.HandleWorkStartAsync(workLaunchModel, cancellationToken);
    }

    public async Task StopAsync(long workDefinitionId)
    {
        await workService.StopAsync(workDefinitionId);
    }

    public async Task StopWorkItemAsync(long workItemId)
    {
        await workService.StopWorkItemAsync(workItemId);
    }

    public async Task SoftStopWorkAsync(long workDefinitionId)
    {
        await workService.SoftStopWorkAsync(workDefinitionId);
    }

    public async Task SoftStopWorkItemAsync(long workItemId)
    {
        await workService.SoftStopWorkItemAsync(workItemId);
    }

    public async Task CancelWorkItemAsync(long workItemId)
    {
        // Cancellation is a finish call with status Canceled rather than one of the stop calls.
        await workService.FinishWorkAsync(new(workItemId, WorkStatus.Canceled));
    }
}
