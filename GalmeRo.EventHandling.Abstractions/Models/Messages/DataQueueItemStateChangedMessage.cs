/*
 * Reports one data queue item's new status as an internal event, along with its queue id, an error
 * comment and an optional time.
 */
using System;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

public record DataQueueItemStateChangedMessage(long Id, QueueItemStatus Status, long DataQueueId, string ErrorComment, DateTime? Time) : IInternalEventMessage
{
	#region Interface properties

	/// <summary>
	/// Formats the id as text; for example, Id 42 gives "42".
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

	public QueueItemStatus Status { get; init; } = Status;

	public long DataQueueId { get; init; } = DataQueueId;

	public string ErrorComment { get; init; } = ErrorComment;

	public DateTime? Time { get; init; } = Time;
} 
