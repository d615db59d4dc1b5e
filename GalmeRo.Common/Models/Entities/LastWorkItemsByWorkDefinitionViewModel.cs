using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A row of the LastWorkItemsByWorkDefinitionView view: the work item with the highest Id of each
/// work definition.
/// </summary>
public sealed class LastWorkItemsByWorkDefinitionViewModel
{
    [Key]
    public long Id { get; init; }
    public long WorkDefinitionId { get; init; }
    public WorkStatus WorkStatus { get; init; }
    public StartType StartType { get; init; }
    public DateTime CreationTime { get; init; }
    public DateTime? ExecutionEndTime { get; init; }
}
