/*
 * One job class serves every scheduler: the scheduler id comes from the job data
 * (SchedulerJobModel), and the row is loaded with its schedule definition as the system user. An
 * active scheduler starts its work definition, or its workflow schema when it has no work
 * definition. A finally block then passes calendar schedulers back to the scheduler service,
 * whether or not the start succeeded.
 */
using Master.Common;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Services.Extensions;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Services.Contracts;
using Quartz;

namespace GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;

/// <summary>
/// Fired by a scheduler (one job per scheduler in group "masterSchedulers"): starts the scheduler's
/// work definition (start type Scheduler, resources validated) or its workflow schema. A calendar
/// schedule fires once per date, so afterwards its next date is planned again.
/// </summary>
public class SchedulerJob : MasterJob<SchedulerJob>
{
    /// <summary>
    /// Both Key and GetJobKey use this group, so the job key of every scheduler is in the same
    /// group.
    /// </summary>
    public const string GroupName = "masterSchedulers";

    public static readonly JobKey Key = new(nameof(SchedulerJob), GroupName);

    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IWorkService _workService;
    private readonly IWorkflowService _workflowService;
    private readonly ISchedulerService _schedulerService;

    public SchedulerJob(IMasterDatabaseFactory databaseFactory, IWorkService workService, IWorkflowService workflowService,
        ISchedulerService schedulerService, IDateTimeProvider dateTimeProvider, ILogger<SchedulerJob> logger)
        : base(Key, logger, dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _workService = workService;
        _workflowService = workflowService;
        _schedulerService = schedulerService;
    }

    /// <summary>Key of the job of one scheduler.</summary>
    public static JobKey GetJobKey(long schedulerId) => new(schedulerId.ToString(), GroupName);

    public override async Task Execute(IJobExecutionContext context)
    {
        await base.Execute(context);

        // GetModel reads the job data as a SchedulerJobModel; only SchedulerId is used from it.
        var jobModel = context.GetModel<SchedulerJobModel>();
        // ScheduleDefinition is included because the finally block reads its ScheduleMode.
        var scheduler = await _databaseFactory.GetByIdAsync<Scheduler>(jobModel.SchedulerId,
            QueryInclude<Scheduler>.Define(q => q.Include(s => s.ScheduleDefinition)), SystemMasterUser.Create());

        // A missing row and an inactive scheduler are handled the same way. Returning here is
        // outside the try, so the calendar re-planning in the finally block is skipped as well.
        if (scheduler is not { IsActive: true })
        {
            _logger.LogInformation("Scheduler {SchedulerId} is missing or inactive, nothing is started", jobModel.SchedulerId);
            return;
        }

        try
        {
            // The work definition takes precedence: when both ids are set, only the work
            // definition starts. When neither is set, nothing starts, but the finally block still
            // runs.
            if (scheduler.WorkDefinitionId.HasValue)
            {
                // The start status is only logged, so a refused start does not make the job throw.
                var result = await _workService.HandleWorkStartAsync(new WorkLaunchModel
                {
                    WorkDefinitionId = scheduler.WorkDefinitionId.Value,
                    StartType = StartType.Scheduler,
                    ValidateResources = true,
                    SentParameters = new ParamsForSend(),
                    User = SystemMasterUser.Create()
                }, context.CancellationToken);

                _logger.LogInformation("Scheduler {SchedulerId} started work definition {WorkDefinitionId}: {Status}",
                    scheduler.Id, scheduler.WorkDefinitionId, result.WorkItemStartStatus);
            }
            else if (scheduler.WorkflowSchemaId.HasValue)
            {
                // The workflow is started with an empty parameter collection.
                await _workflowService.RunWorkflowAsync(scheduler.WorkflowSchemaId.Value, WorkflowStartTypes.Scheduler, [],
                    context.CancellationToken);
            }
        }
        finally
        {
            // Because this is a finally block, an exception thrown by the start still lets the
            // next calendar date be planned. The exception then propagates to Quartz.
            if (scheduler.ScheduleDefinition?.ScheduleMode == ScheduleMode.Calendar)
            {
                // The model is filled from the stored scheduler row, so the re-planned job keeps
                // the scheduler's current settings.
                await _schedulerService.AddOrUpdateJobAsync(new SchedulerModel
                {
                    Id = scheduler.Id,
                    ScheduleDefinitionId = (int)scheduler.ScheduleDefinitionId,
                    AuthorTimeZoneOffset = scheduler.AuthorTimeZoneOffset,
                    WorkDefinitionId = scheduler.WorkDefinitionId,
                    WorkflowSchemaId = scheduler.WorkflowSchemaId,
                    IsActive = scheduler.IsActive,
                    JobId = scheduler.JobId,
                    AccessGroupId = scheduler.AccessGroupId
                });
            }
        }
    }
}
