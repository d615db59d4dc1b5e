/*
 * A flat row returned by a custom query over work item log entries. Each row carries the log
 * message together with the names of its work definition, project and agent.
 */
namespace GalmeRo.Common.Models.CustomQueryModels;

/// <summary>
/// Модель, возвращающая результат выполнения CustomQuery
/// на основе <see cref="WorkItemLog"/>
/// </summary>
public sealed class WorkItemLogCustomQueryResultItem
{
    public long Id { get; set; }
    public LogLevel Level { get; set; }
    public DateTime Time { get; set; }
    public string Message { get; set; }
    public long WorkItemId { get; set; }
    public long WorkDefinitionId { get; set; }
    public string WorkDefinitionName { get; set; }
    public long ProjectId { get; set; }
    public string ProjectName { get; set; }
    /// <summary>
    /// Unlike the work item row, AgentId is non-nullable here, and only AccessGroupId may be null.
    /// </summary>
    public long AgentId { get; set; }
    public string AgentName { get; set; }
    public long? AccessGroupId { get; set; }
}
