/*
 * Quartz job that stops one work item once its time runs out. It reads the work item id from the
 * job's model, loads that item, and asks the work service to set its status to timed out. It sends
 * a stop to the agent only when that status update returns an item.
 */
using Master.Common;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Services.Extensions;
using Quartz;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;

public class StopWorkItemByTimeoutJob : MasterJob<StopWorkItemByTimeoutJob>
{
    #region Properties

    /// <summary>
    /// Static so the key is available without an instance; the same key is passed to the base
    /// constructor as this job's identity.
    /// </summary>
    public static readonly JobKey Key = new("StopTaskByTimeoutJob", "masterFireForget");

    private readonly IWorkService _workService;
    private readonly IWorkItemsListService _workItemsListService;
    #endregion


    public StopWorkItemByTimeoutJob(IWorkService workService, IWorkItemsListService workItemsListService,
        IDateTimeProvider dateTimeProvider, ILogger<StopWorkItemByTimeoutJob> logger)
        : base(Key, logger, dateTimeProvider)
    {
        _workService = workService;
        _workItemsListService = workItemsListService;
    }

    public override async Task Execute(IJobExecutionContext context)
    {
        // Awaited first, so the base class's per-run handling completes before this job's model is
        // read.
        await base.Execute(context);

        var jobModel = context.GetModel<StopWorkItemByTimeoutJobModel>();

        var workItem = await _workItemsListService.GetByIdAsync(jobModel.WorkItemId);

        var workItemAfterUpdate = await _workService.SetStatusInTimedOutAsync(workItem.Id);

        // A null result skips the stop message, so the agent is told to stop only after the status
        // change produced an item.
        if (workItemAfterUpdate != null)
        {
            await _workService.SendStopToAgentAsync(workItemAfterUpdate);
        }

    }
}
