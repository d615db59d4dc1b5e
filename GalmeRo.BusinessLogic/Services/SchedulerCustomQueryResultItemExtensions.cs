using System.Globalization;
using Master.Common;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Quartz;

namespace GalmeRo.BusinessLogic.Services;

public static class SchedulerCustomQueryResultItemExtensions
{
    /// <summary>
    /// Sets NextExecutionTime (UTC) to the next run after now, see <see cref="GetNextRun"/>.
    /// Inactive schedules get null.
    /// </summary>
    public static void SetNextExecutionTime(this SchedulerCustomQueryResultItem item, IDateTimeProvider dateTimeProvider)
    {
        item.NextExecutionTime = item.IsActive && item.ScheduleDefinition is not null
            ? GetNextRun(item.ScheduleDefinition, item.AuthorTimeZoneOffset, DateTime.SpecifyKind(dateTimeProvider.Now, DateTimeKind.Utc))
            : null;
    }

    /// <summary>
    /// Fixed-offset time zone of a schedule's author (offset in hours).
    /// </summary>
    internal static TimeZoneInfo GetAuthorTimeZone(int offsetHours)
    {
        return TimeZoneInfo.CreateCustomTimeZone($"UTC{offsetHours:+0;-0;+0}", TimeSpan.FromHours(offsetHours), null, null);
    }

    /// <summary>
    /// Next run (UTC) after <paramref name="nowUtc"/>: for a cron schedule the next fire time of the
    /// Quartz cron in the author's time zone, for a calendar schedule the next listed date
    /// (yyyy-MM-dd, separated by ';') at the start time in the author's time zone. Null when the
    /// definition is not valid or has no later run.
    /// </summary>
    internal static DateTime? GetNextRun(ScheduleDefinition definition, int offsetHours, DateTime nowUtc)
    {
        switch (definition.ScheduleMode)
        {
            case ScheduleMode.Cron when CronExpression.IsValidExpression(definition.CronExpression ?? string.Empty):
                var cron = new CronExpression(definition.CronExpression!) { TimeZone = GetAuthorTimeZone(offsetHours) };
                return cron.GetNextValidTimeAfter(new DateTimeOffset(nowUtc))?.UtcDateTime;

            case ScheduleMode.Calendar when !string.IsNullOrEmpty(definition.CalendarData)
                                            && TimeOnly.TryParse(definition.CalendarStartTimes, CultureInfo.InvariantCulture, out var startTime):
                var offset = TimeSpan.FromHours(offsetHours);
                return definition.CalendarData
                    .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(date => DateOnly.TryParse(date, CultureInfo.InvariantCulture, out var day) ? day : (DateOnly?)null)
                    .Where(day => day.HasValue)
                    .Select(day => DateTime.SpecifyKind(day!.Value.ToDateTime(startTime) - offset, DateTimeKind.Utc))
                    .Where(run => run > nowUtc)
                    .Order()
                    .Cast<DateTime?>()
                    .FirstOrDefault();

            default:
                return null;
        }
    }
}
