/*
 * Mutable record of a schedule in cron or calendar mode, with audit fields; CalendarDates is
 * re-parsed from the CalendarData string on every read.
 */
namespace GalmeRo.Workflows.Contracts.Models.DataAccess;

public sealed record ScheduleDefinitionModel
{
    public enum ScheduleModes
    {
        Undefined = 0,
        Cron = 1,
        Calendar = 2
    }

    public long Id { get; set; }

    public string? Name { get; set; }

    public ScheduleModes ScheduleMode { get; set; } = ScheduleModes.Undefined;

    public string? CronExpression { get; set; }

    public string? CalendarData { get; set; }

    /// <summary>
    ///     calendar dates are a semicolon separated list of dates in yyyy-MM-dd format, e.g. "2024-01-01;2024-01-15"
    /// </summary>
    public List<DateOnly> CalendarDates => ParseCalendarData(CalendarData);

    public string? CalendarStartTimes { get; set; }

    public DateTime CreatedOn { get; set; }

    public string? CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }

    public string? ModifiedBy { get; set; }

    private static List<DateOnly> ParseCalendarData(string? calendarData)
    {
        if (!string.IsNullOrEmpty(calendarData))
        {
            // Splits on ';', parses each part with DateOnly.Parse and sorts ascending; a trailing
            // ';' leaves an empty part, which makes Parse throw.
            return calendarData.Split(";").Select(DateOnly.Parse).OrderBy(p => p).ToList();
        }

        // Null or empty data yields a new empty list, never null.
        return [];
    }
}
