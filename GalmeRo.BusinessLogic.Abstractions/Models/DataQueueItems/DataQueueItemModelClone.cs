/*
 * Mutable copy of a queue item's fields, including its own Id and the Id of the queue that holds
 * it.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;

public class DataQueueItemModelClone
{
	public long Id { get; set; }
	public long DataQueueId { get; set; }
	public string InputData { get; set; }
	public string Table { get; set; }
	public string Data { get; set; }
	public QueueItemStatus Status { get; set; }
	/// <summary>
	/// Priority is a non-nullable int here, so an unset priority reads as 0.
	/// </summary>
	public int Priority { get; set; }
	public DateTime? PostponeDate { get; set; }
	public DateTime? DeadlineDate { get; set; }
	public string Comment { get; set; }
	public string Reference { get; set; }
	public int? SlaTotal { get; set; }
}
