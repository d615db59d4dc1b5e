namespace GalmeRo.Common.Models.ShedulerServiceModels;

/// <summary>
/// A calendar schedule handed to ISchedulerService.ScheduleCalendarJobAsync.
/// </summary>
public class ScheduleServiceModel
{
}
