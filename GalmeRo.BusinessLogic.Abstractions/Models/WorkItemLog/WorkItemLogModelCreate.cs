/*
 * Carries one log entry to create for a work item: level, time, message and work id.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkItemLog;

public class WorkItemLogModelCreate
{
    public long Id { get; set; }
    public LogLevel Level { get; set; }
    public DateTime Time { get; set; }

    /// <summary>
    /// Data-annotation validation fails on null, empty or whitespace-only text.
    /// </summary>
    [Required]
    public string Message { get; set; }
    public long WorkId { get; set; }
}
