/*
 * Schedule kinds, serialized to JSON by name through JsonStringEnumConverter.
 */
using System.Text.Json.Serialization;

namespace GalmeRo.Common.Models.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ScheduleMode
{
    Cron = 0,

    Calendar = 1
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ScheduleTypeMode
{
    /// <summary>
    /// ScheduleTypeMode adds None at -1; Cron and Calendar keep ScheduleMode's numbers.
    /// </summary>
    None = -1,
    Cron = 0,
    Calendar = 1
}
