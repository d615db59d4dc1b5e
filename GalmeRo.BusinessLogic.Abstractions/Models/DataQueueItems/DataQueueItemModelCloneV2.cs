/*
 * Copy of a queue item's fields that refers back to the source item through
 * OriginalDataQueueItemId.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;

public sealed class DataQueueItemModelCloneV2
{
	/// <summary>
	/// Only this property has a public setter, so it can still be assigned after the object is
	/// initialised; the others are init-only.
	/// </summary>
	public long OriginalDataQueueItemId { get; set; }
	public string InputData { get; init; }
	public string Table { get; init; }
	public string Data { get; init; }
	public QueueItemStatus Status { get; init; }
	/// <summary>
	/// Nullable, unlike in DataQueueItemModelClone, so a missing priority stays distinguishable
	/// from 0.
	/// </summary>
	public int? Priority { get; init; }
	public DateTime? PostponeDate { get; init; }
	public DateTime? DeadlineDate { get; init; }
	public string Comment { get; init; }
	public string Reference { get; init; }
	public int? SlaTotal { get; init; }
}
