using GalmeRo.Common.Attributes;
using GalmeRo.Common.Constants;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using Quartz;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Wraps the Quartz scheduler; job types must derive from MasterJob and implement IJob.
/// </summary>
[MasterService]
public interface IQuartzService
{
    /// <summary>
    /// Clears all jobs by the specified group name.
    /// </summary>
    /// <param name="groupName"> The name of the group to find jobs in.</param>
    Task ClearAllJobsByGroupAsync(string groupName);

    /// <summary>
    /// Clears the job by the specified jobkey.
    /// </summary>
    /// <param name="jobKey"> The job key of job to delete.</param>
    Task InterruptAndDeleteJobByJobKeyAsync(JobKey jobKey);

    /// <summary>
    /// Adds or updates the periodic jobs for cron shedule test.
    /// </summary>
    /// <typeparam name="TJobFunc">Job func. Fires a job's func.</typeparam>
    /// <param name="jobkey">Job's id.</param>
    /// <param name="cronString">Shedule's cron iterpritation od cron shedule time.</param>
    /// <param name="timeZoneInfo">TimeZoneInfo forshedule.</param>
    /// <param name="model">Parameter for the job's func.</param>
    /// <param name="ignoreMisfires"> A flag determining whether the job can be launched later.</param>
    Task AddPeriodicShedulerByCronAsync<TJobFunc>(
        JobKey jobkey,
        string cronString,
        TimeZoneInfo? timeZoneInfo = null,
        object? model = null,
        bool ignoreMisfires = false)
        where TJobFunc : MasterJob, IJob;

    /// <summary>
    /// Fires and forget.
    /// </summary>
    /// <typeparam name="TJobFunc">Job func. Fires a job's func.</typeparam>
    /// <param name="jobKey">Job key.</param>
    /// <param name="model">Parameter for the job's func.</param>
    /// <param name="priority">Job priority. Default is <c>QuartzJobPriority.Medium</c></param>
    Task FireAndForgetAsync<TJobFunc>(
        JobKey? jobKey = null,
        object? model = null,
        QuartzJobPriority priority = QuartzJobPriority.Regular)
        where TJobFunc : MasterJob, IJob;

    /// <summary>
    /// Fires and forget with delay.
    /// </summary>
    /// <typeparam name="TJobFunc">Job func. Fires a job's func.</typeparam>
    /// <param name="delay">A delay, after which a job will be launched.</param>
    /// <param name="jobKey">Job key.</param>
    /// <param name="model">Parameter for the job's func.</param>
    /// <param name="priority">Job priority. Default is <c>QuartzJobPriority.Medium</c></param>
    Task FireAndForgetWithDelayAsync<TJobFunc>(
        TimeSpan delay,
        JobKey? jobKey = null,
        object? model = null,
        QuartzJobPriority priority = QuartzJobPriority.Regular)
        where TJobFunc : MasterJob, IJob;

    /// <summary>
    /// Fires and forget with start time.
    /// </summary>
    /// <typeparam name="TJobFunc">Job func. Fires a job's func.</typeparam>
    /// <param name="startTime">Start time.</param>
    /// <param name="jobKey">Job key.</param>
    /// <param name="model">Parameter for the job's func.</param>
    /// <param name="priority">Job priority. Default is <c>QuartzJobPriority.Medium</c></param>
    Task FireAndForgetWithStartTimeAsync<TJobFunc>(
        DateTime startTime,
        JobKey? jobKey = null,
        object? model = null,
        QuartzJobPriority priority = QuartzJobPriority.Regular)
        where TJobFunc : MasterJob, IJob;

    /// <summary>
    /// Returns null when no start time is available for the key.
    /// </summary>
    Task<DateTimeOffset?> GetStartTimeByJobKeyAsync(JobKey jobKey);
}
