using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A schedule type: either a cron expression or calendar dates with start times. Schedulers refer
/// to it; it has no access group of its own.
/// </summary>
public class ScheduleDefinition : IEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    [Required]
    [MaxLength(100)]
    public string Name { get; set; }

    public ScheduleMode ScheduleMode { get; set; }

    [MaxLength(100)]
    public string? CronExpression { get; set; }

    /// <summary>
    /// Semicolon-separated dates.
    /// </summary>
    public string? CalendarData { get; set; }

    public string? CalendarStartTimes { get; set; }

    public List<Scheduler>? Schedulers { get; set; }

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
