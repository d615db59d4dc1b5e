using System.ComponentModel.DataAnnotations;

using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of a schedule definition, shared by its create, update and details DTOs.
/// </summary>
public abstract class ScheduleDefinitionApiModel
{
    [Required]
    [MaxLength(100)]
    public string Name { get; set; }

    public ScheduleMode ScheduleMode { get; set; }

    [MaxLength(100)]
    public string CronExpression { get; set; }

    /// <summary>
    /// Semicolon-separated dates, e.g. "2024-01-01;2024-01-15".
    /// </summary>
    public string CalendarData { get; set; }

    public string CalendarStartTimes { get; set; }

    public long? AccessGroupId { get; set; }
}
