using GalmeRo.Common.Attributes;
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.Common.Models.ShedulerServiceModels;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Keeps scheduled jobs in step with the stored schedulers; AddOrUpdateJobAsync both creates and
/// replaces jobs.
/// </summary>
[MasterService]
public interface ISchedulerService
{
    /// <summary>
    ///     Updates a schedule task.
    ///     If a task with such a id does not exist, a new one will be created.
    /// </summary>
    /// <param name="scheduler">ITask model.</param>
    Task AddOrUpdateJobAsync(SchedulerModel scheduler);

    /// <summary>
    ///     Checks if it is time to execute the task.
    /// </summary>
    Task CheckScheduleAsync();

    /// <summary>
    ///     Removes the scheduled task.
    /// </summary>
    /// <param name="schedulerId">Task Id.</param>
    Task RemoveJobAsync(long schedulerId);
    
    /// <summary>
    /// Schedules a job for a calendar-based scheduler by setting the schedule's last start date
    /// and invoking the underlying scheduler service to add or update the scheduled job.
    /// </summary>
    /// <param name="scheduler">The scheduler service data model representing the schedule to be scheduled.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task ScheduleCalendarJobAsync(ScheduleServiceModel scheduler);

    /// <summary>
    /// Gets the scheduler by specified type
    /// </summary>
    /// <param name="scheduleTypeId">Type of schedule.</param>
    /// <param name="onlyActive">Only active.</param>
    /// <returns>List of schedulers of the specified type.</returns>
    Task<List<SchedulerModelEdit>> GetByTypeAsync(long scheduleTypeId, bool onlyActive = true);
}
