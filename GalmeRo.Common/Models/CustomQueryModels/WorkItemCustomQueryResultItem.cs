/*
 * A flat row returned by a custom query over work items. It joins the item's status, timing and
 * launch data with the names of its definition, queues and agent. The Permission attribute
 * requires WorkItemRead and WorkItemDelete and passes Undefined for create and update, which the
 * attribute stores as null.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Models.CustomQueryModels;

/// <summary>
/// Модель, возвращающая результат выполнения CustomQuery
/// на основе <see cref="WorkItem"/>
/// </summary>
[Permission(PermissionEnum.WorkItemRead, PermissionEnum.Undefined, PermissionEnum.Undefined, PermissionEnum.WorkItemDelete)]
public sealed class WorkItemCustomQueryResultItem
{
    public long Id { get; set; }
    public WorkStatus WorkStatus { get; set; }
    public StartType StartType { get; set; }
    public DateTime EntryTime { get; set; }
    public DateTime? LastStartTime { get; set; }
    public DateTime? ProcessEndTime { get; set; }
    public string UserLaunchName { get; set; }
    public string UserLaunchId { get; set; }
    public long WorkDefinitionId { get; set; }
    public string WorkDefinitionName { get; set; }
    public long WorkQueueId { get; set; }
    public string WorkQueueName { get; set; }
    /// <summary>
    /// The nullable ids mark links a work item may lack: a data queue, an agent and an access
    /// group.
    /// </summary>
    public long? DataQueueId { get; set; }
    public string DataQueueName { get; set; }
    public long? AgentId { get; set; }
    public string AgentName { get; set; }
    public string AgentVersion { get; set; }
    public bool IsSoftStopActive { get; set; }
    public long? AccessGroupId { get; set; }
}
