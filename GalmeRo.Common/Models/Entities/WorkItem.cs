/*
 * One execution of a WorkDefinition in a WorkQueue. It records status, start and end times, the
 * agent, project version, data queue and workflow block involved, and its logs and result.
 * SetStatus closes an item, and RowVersion guards against concurrent updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Элемент выполнения <see cref="WorkDefinition"/>
/// </summary>
public class WorkItem : IEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    public long WorkQueueId { get; set; }
    public WorkQueue WorkQueue { get; set; }

    public StartType StartType { get; set; }

    public WorkStatus WorkStatus { get; set; }

    /// <summary>
    /// True for both InProgress and InTimedOut, so a timed-out item still counts as running.
    /// </summary>
    public bool InProgress => WorkStatus == WorkStatus.InProgress || WorkStatus == WorkStatus.InTimedOut;

    /// <summary>
    /// CreationTime is kept apart from the audit field CreatedOn below.
    /// </summary>
    public DateTime CreationTime { get; set; }

    public DateTime? ExecutionStartTime { get; set; }

    public DateTime? ExecutionEndTime { get; set; }

    public long WorkDefinitionId { get; set; }
    public WorkDefinition WorkDefinition { get; set; }

    public long? WorkflowSchemaId { get; set; }
    public string WorkflowSchemaParameters { get; set; }
    public Guid? WorkflowSchemaBlockId { get; set; }

    public long? DataQueueId { get; set; }
    public DataQueue DataQueue { get; set; }

    public long? ProjectVersionId { get; set; }
    public RpaProjectVersion ProjectVersion { get; set; }

    public long? AgentId { get; set; }
    public Agent Agent { get; set; }

    public long? LicenseUtilizationId { get; set; }

    [MaxLength(50)]
    public string ClientVersion { get; set; }

    /// <summary>
    /// Логи выполнения
    /// </summary>
    public List<WorkItemLog> Logs { get; set; }

    /// <summary>
    /// Результат выполнения
    /// </summary>
    public string ExecutionResult { get; set; }

    /// <summary>
    /// Sets the status and end time together and clears SoftStopFlag. SoftStopActFlag and
    /// ExecutionStartTime are left unchanged.
    /// </summary>
    public void SetStatus(WorkStatus status, DateTime date)
    {
        WorkStatus = status;
        ExecutionEndTime = date;
        SoftStopFlag = false;
    }

    /// <summary>
    /// Признак того, что выполнение элемента нужно остановить
    /// </summary>
    public bool SoftStopFlag { get; set; }

    public bool SoftStopActFlag { get; set; }

    /// <summary>
    /// EF Core concurrency token: an update to a row that changed since it was read fails with a
    /// concurrency exception instead of overwriting it.
    /// </summary>
    [Timestamp]
    public byte[] RowVersion { get; set; }

    public DateTime CreatedOn { get; set; }

    public string CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }

    public string ModifiedBy { get; set; }
}
