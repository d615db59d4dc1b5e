/*
 * Reports a workflow instance's new status and an optional time as an internal event, keyed by its
 * schema id.
 */
using System;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

public record WorkflowStateChangedMessage(long WorkflowSchemaId, Guid WorkflowInstanceId, WorkflowStatuses Status, DateTime? Time) : IInternalEventMessage
{
	#region Interface properties

	/// <summary>
	/// EntityId uses the schema id, so two instances of the same schema share it.
	/// </summary>
	public string EntityId => WorkflowSchemaId.ToString(); 

	/// <summary>
	/// Casts the WorkflowStatuses value to its integer, so this is never null.
	/// </summary>
	public int? StatusAsNumber => (int)Status;
	#endregion

	public long WorkflowSchemaId { get; init; } = WorkflowSchemaId;

	public Guid WorkflowInstanceId { get; init; } = WorkflowInstanceId;

	public WorkflowStatuses Status { get; init; } = Status;

	public DateTime? Time { get; init; } = Time;
} 
