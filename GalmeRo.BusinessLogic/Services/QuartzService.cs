using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using Quartz;
using Quartz.Impl.Matchers;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// IQuartzService over the Quartz 3 scheduler of the host. A job's model goes into its job data
/// under "model" (read back with JobContextExtensions.GetModel); fire-and-forget jobs without a key
/// get a new key in the "masterFireForget" group.
/// </summary>
public class QuartzService : IQuartzService
{
    private const string ModelKey = "model";
    private const string FireForgetGroup = "masterFireForget";

    private readonly ISchedulerFactory _schedulerFactory;

    public QuartzService(ISchedulerFactory schedulerFactory)
    {
        _schedulerFactory = schedulerFactory;
    }

    public async Task ClearAllJobsByGroupAsync(string groupName)
    {
        var scheduler = await _schedulerFactory.GetScheduler();
        var jobKeys = await scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(groupName));

        await scheduler.DeleteJobs(jobKeys.ToList());
    }

    public async Task InterruptAndDeleteJobByJobKeyAsync(JobKey jobKey)
    {
        var scheduler = await _schedulerFactory.GetScheduler();

        await scheduler.Interrupt(jobKey);
        await scheduler.DeleteJob(jobKey);
    }

    /// <summary>
    /// Replaces any job with the same key. The cron runs in the given time zone (local when none);
    /// with ignoreMisfires a missed fire is skipped, otherwise it fires once as soon as possible.
    /// </summary>
    public async Task AddPeriodicShedulerByCronAsync<TJobFunc>(
        JobKey jobkey,
        string cronString,
        TimeZoneInfo? timeZoneInfo = null,
        object? model = null,
        bool ignoreMisfires = false)
        where TJobFunc : MasterJob, IJob
    {
        var trigger = TriggerBuilder.Create()
            .WithIdentity(jobkey.Name, jobkey.Group)
            .ForJob(jobkey)
            .WithCronSchedule(cronString, schedule =>
            {
                schedule.InTimeZone(timeZoneInfo ?? TimeZoneInfo.Local);

                if (ignoreMisfires)
                {
                    schedule.WithMisfireHandlingInstructionDoNothing();
                }
                else
                {
                    schedule.WithMisfireHandlingInstructionFireAndProceed();
                }
            })
            .Build();

        await ScheduleAsync<TJobFunc>(jobkey, model, trigger);
    }

    public async Task FireAndForgetAsync<TJobFunc>(
        JobKey? jobKey = null,
        object? model = null,
        QuartzJobPriority priority = QuartzJobPriority.Regular)
        where TJobFunc : MasterJob, IJob
    {
        await FireAndForgetAtAsync<TJobFunc>(DateTimeOffset.UtcNow, jobKey, model, priority);
    }

    public async Task FireAndForgetWithDelayAsync<TJobFunc>(
        TimeSpan delay,
        JobKey? jobKey = null,
        object? model = null,
        QuartzJobPriority priority = QuartzJobPriority.Regular)
        where TJobFunc : MasterJob, IJob
    {
        await FireAndForgetAtAsync<TJobFunc>(DateTimeOffset.UtcNow.Add(delay), jobKey, model, priority);
    }

    /// <summary>
    /// A start time without a kind is taken as UTC.
    /// </summary>
    public async Task FireAndForgetWithStartTimeAsync<TJobFunc>(
        DateTime startTime,
        JobKey? jobKey = null,
        object? model = null,
        QuartzJobPriority priority = QuartzJobPriority.Regular)
        where TJobFunc : MasterJob, IJob
    {
        var start = startTime.Kind == DateTimeKind.Unspecified
            ? DateTime.SpecifyKind(startTime, DateTimeKind.Utc)
            : startTime;

        await FireAndForgetAtAsync<TJobFunc>(new DateTimeOffset(start), jobKey, model, priority);
    }

    /// <summary>
    /// Start time of the first trigger of the job, or null when the job has no trigger.
    /// </summary>
    public async Task<DateTimeOffset?> GetStartTimeByJobKeyAsync(JobKey jobKey)
    {
        var scheduler = await _schedulerFactory.GetScheduler();
        var triggers = await scheduler.GetTriggersOfJob(jobKey);

        return triggers.FirstOrDefault()?.StartTimeUtc;
    }

    private async Task FireAndForgetAtAsync<TJobFunc>(DateTimeOffset startTime, JobKey? jobKey, object? model,
        QuartzJobPriority priority)
        where TJobFunc : MasterJob, IJob
    {
        jobKey ??= new JobKey(Guid.NewGuid().ToString(), FireForgetGroup);

        var trigger = TriggerBuilder.Create()
            .WithIdentity(jobKey.Name, jobKey.Group)
            .ForJob(jobKey)
            .StartAt(startTime)
            .WithPriority((int)priority)
            .Build();

        await ScheduleAsync<TJobFunc>(jobKey, model, trigger);
    }

    private async Task ScheduleAsync<TJobFunc>(JobKey jobKey, object? model, ITrigger trigger)
        where TJobFunc : MasterJob, IJob
    {
        var jobData = new JobDataMap();
        if (model is not null)
        {
            jobData.Put(ModelKey, model);
        }

        var job = JobBuilder.Create<TJobFunc>()
            .WithIdentity(jobKey)
            .UsingJobData(jobData)
            .Build();

        var scheduler = await _schedulerFactory.GetScheduler();

        await scheduler.ScheduleJob(job, new[] { trigger }, replace: true);
    }
}
