using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A row of the TopTasksWidgetView view: a work definition with its work item counts over the last
/// twelve hours. SparklineData is text such as "[[-11,0],...,[0,5]]" (hour offset, count).
/// </summary>
public sealed class TopTasksWidgetModel : IEntity
{
    [Key]
    public long Id { get; init; }
    public string Name { get; init; }
    public string SparklineData { get; init; }
    public int StartsCount { get; init; }
    public int RunningCount { get; init; }
    public int SuccessCount { get; init; }
    public int FailedCount { get; init; }
    public int OtherStatusCount { get; init; }
    public int AvgTimeSec { get; init; }
}
