using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of a scheduler, which binds a schedule definition to a work definition or a
/// workflow schema.
/// </summary>
public abstract class SchedulerApiModel
{
    public long ScheduleDefinitionId { get; set; }

    /// <summary>
    /// Whole-hour UTC offset of the author, from -12 to 14.
    /// </summary>
    [Range(-12, 14)]
    public int AuthorTimeZoneOffset { get; set; }

    public long? WorkDefinitionId { get; set; }

    public long? WorkflowSchemaId { get; set; }

    public bool IsActive { get; set; }

    public long? AccessGroupId { get; set; }
}
