using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.ShedulerServiceModels;
using Master.Common;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Keeps one Quartz job (<see cref="SchedulerJob"/>) per active scheduler. A cron schedule becomes a
/// cron trigger in the author's time zone (missed fires are skipped); a calendar schedule gets a
/// single trigger at its next date and start time, planned again after each run.
/// </summary>
public class SchedulerService : ISchedulerService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IQuartzService _quartzService;
    private readonly IDateTimeProvider _dateTimeProvider;

    public SchedulerService(IMasterDatabaseFactory databaseFactory, IQuartzService quartzService, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _quartzService = quartzService;
        _dateTimeProvider = dateTimeProvider;
    }

    /// <summary>
    /// An inactive scheduler, or a calendar schedule without a later date, loses its job.
    /// </summary>
    public async Task AddOrUpdateJobAsync(SchedulerModel scheduler)
    {
        if (!scheduler.IsActive)
        {
            await RemoveJobAsync(scheduler.Id);
            return;
        }

        var definition = await _databaseFactory.GetByIdOrThrowAsync<ScheduleDefinition>(scheduler.ScheduleDefinitionId,
            customUser: SystemMasterUser.Create());
        var jobKey = SchedulerJob.GetJobKey(scheduler.Id);
        var jobModel = new SchedulerJobModel { SchedulerId = scheduler.Id };

        if (definition.ScheduleMode == ScheduleMode.Cron)
        {
            await _quartzService.AddPeriodicShedulerByCronAsync<SchedulerJob>(jobKey, definition.CronExpression!,
                SchedulerCustomQueryResultItemExtensions.GetAuthorTimeZone(scheduler.AuthorTimeZoneOffset), jobModel,
                ignoreMisfires: true);
            return;
        }

        var nextRun = SchedulerCustomQueryResultItemExtensions.GetNextRun(definition, scheduler.AuthorTimeZoneOffset,
            DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc));

        if (nextRun is null)
        {
            await RemoveJobAsync(scheduler.Id);
            return;
        }

        await _quartzService.FireAndForgetWithStartTimeAsync<SchedulerJob>(nextRun.Value, jobKey, jobModel);
    }

    /// <summary>
    /// Plans the jobs of all active schedulers anew (e.g. at start-up); jobs of schedulers that are
    /// no longer active are removed.
    /// </summary>
    public async Task CheckScheduleAsync()
    {
        var schedulers = await _databaseFactory.QueryAsync<Scheduler, List<Scheduler>>(
            query => query.Where(s => s.IsActive).ToListAsync(), customUser: SystemMasterUser.Create());

        await _quartzService.ClearAllJobsByGroupAsync(SchedulerJob.GroupName);

        foreach (var scheduler in schedulers)
        {
            await AddOrUpdateJobAsync(ToModel(scheduler));
        }
    }

    public async Task RemoveJobAsync(long schedulerId)
    {
        await _quartzService.InterruptAndDeleteJobByJobKeyAsync(SchedulerJob.GetJobKey(schedulerId));
    }

    /// <summary>
    /// Not supported: the service model carries no scheduler; calendar schedules are planned by
    /// AddOrUpdateJobAsync.
    /// </summary>
    public Task ScheduleCalendarJobAsync(ScheduleServiceModel scheduler)
    {
        throw new NotSupportedException("Calendar schedules are planned through AddOrUpdateJobAsync");
    }

    public async Task<List<SchedulerModelEdit>> GetByTypeAsync(long scheduleTypeId, bool onlyActive = true)
    {
        var schedulers = await _databaseFactory.QueryAsync<Scheduler, List<Scheduler>>(query => query
            .Where(s => s.ScheduleDefinitionId == scheduleTypeId && (!onlyActive || s.IsActive))
            .OrderBy(s => s.Id)
            .ToListAsync());

        return schedulers.Select(ToModel).ToList();
    }

    private static SchedulerModelEdit ToModel(Scheduler scheduler) => new()
    {
        Id = scheduler.Id,
        ScheduleDefinitionId = (int)scheduler.ScheduleDefinitionId,
        AuthorTimeZoneOffset = scheduler.AuthorTimeZoneOffset,
        WorkDefinitionId = scheduler.WorkDefinitionId,
        WorkflowSchemaId = scheduler.WorkflowSchemaId,
        IsActive = scheduler.IsActive,
        JobId = scheduler.JobId,
        AccessGroupId = scheduler.AccessGroupId
    };
}
