/*
 * Reports a data queue's new status as an internal event, along with a data item id, an error
 * comment and an optional time.
 */
using System;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

public record DataQueueStateChangedMessage(long Id, DataQueueStatus Status, long DataItemId, string ErrorComment, DateTime? Time) : IInternalEventMessage
{
	#region Interface properties

	/// <summary>
	/// Formats the queue id as text; for example, Id 7 gives "7".
	/// </summary>
	public string EntityId => Id.ToString(); 

	/// <summary>
	/// Casts the enum to its integer value, so this is never null.
	/// </summary>
	public int? StatusAsNumber => (int)Status;
	#endregion

	/// <summary>
	/// This explicit property replaces the generated one, and the initializer copies the
	/// constructor argument into it.
	/// </summary>
	public long Id { get; init; } = Id;

	public DataQueueStatus Status { get; init; } = Status;

	public long DataItemId { get; init; } = DataItemId;

	public string ErrorComment { get; init; } = ErrorComment;

	public DateTime? Time { get; init; } = Time;
} 
