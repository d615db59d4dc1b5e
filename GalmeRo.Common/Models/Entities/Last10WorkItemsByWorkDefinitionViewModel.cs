using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A row of the Last10WorkItemsByWorkDefinitionView view: one of the last ten finished work items
/// (by end time) of a work definition.
/// </summary>
public sealed class Last10WorkItemsByWorkDefinitionViewModel
{
    [Key]
    public long Id { get; init; }
    public long WorkDefinitionId { get; init; }
    public WorkStatus WorkStatus { get; init; }
    public DateTime? ExecutionEndTime { get; init; }
}
