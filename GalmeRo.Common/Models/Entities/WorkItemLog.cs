/*
 * One log message from running a work item, stored with copies of the definition, project and
 * agent ids and names.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.Models.WorkItemLogModels;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Сообщение лога процесса выполнения элемента очереди
/// </summary>
public class WorkItemLog : IEntity
{
    /// <summary>
    /// Empty constructor beside the copying one below, so the type can still be built without
    /// details.
    /// </summary>
    public WorkItemLog()
    {
    }

    /// <summary>
    /// Copies only the six identity fields; Level, Time, Message and WorkItemId are left for the
    /// caller to set.
    /// </summary>
    public WorkItemLog(WorkItemLogDetails workItemLogDetails)
    {
        WorkDefinitionId = workItemLogDetails.WorkDefinitionId;
        WorkDefinitionName = workItemLogDetails.WorkDefinitionName;
        ProjectId = workItemLogDetails.ProjectId;
        ProjectName = workItemLogDetails.ProjectName;
        AgentId = workItemLogDetails.AgentId;
        AgentName = workItemLogDetails.AgentName;
    }

    [Key]
    public long Id { get; set; }

    public LogLevel Level { get; set; }

    public DateTime Time { get; set; }

    [Required]
    public string Message { get; set; }

    /// <summary>
    /// WorkItemId is a plain id with no navigation property to WorkItem.
    /// </summary>
    public long WorkItemId { get; set; }

    public long WorkDefinitionId { get; set; }

    [MaxLength(100)]
    public string WorkDefinitionName { get; set; }

    public long ProjectId { get; set; }

    [MaxLength(100)]
    public string ProjectName { get; set; }

    public long AgentId { get; set; }

    [MaxLength(100)]
    public string AgentName { get; set; }
}
