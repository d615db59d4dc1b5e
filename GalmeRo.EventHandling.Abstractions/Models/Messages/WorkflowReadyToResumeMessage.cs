/*
 * Signals that a workflow instance can resume, optionally at a given activity, and carries extra
 * string parameters.
 */
using System;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

/// <summary>
/// Because of params, callers list strings inline; if they pass none, Parameters is an empty array.
/// </summary>
public record WorkflowReadyToResumeMessage(long WorkflowSchemaId, Guid WorkflowInstanceId, Guid? ActivityId, params string[] Parameters) : IInternalEventMessage
{
	#region Interface properties

	/// <summary>
	/// Keys the event by schema id, not by instance id.
	/// </summary>
	public string EntityId => WorkflowSchemaId.ToString(); 

	public int? StatusAsNumber => null;
	#endregion

	public long WorkflowSchemaId { get; init; } = WorkflowSchemaId;

	public Guid WorkflowInstanceId { get; init; } = WorkflowInstanceId;

	public Guid? ActivityId { get; init; } = ActivityId;

	public string[] Parameters { get; init; } = Parameters;
} 
