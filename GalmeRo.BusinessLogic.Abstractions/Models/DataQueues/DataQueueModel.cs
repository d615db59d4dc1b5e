/*
 * Settings of one data queue: processing and execution time limits, retry behaviour, unique-item
 * strategy, default error type for failed items, SLA total and access group. Most properties carry
 * a Display name used as the label key.
 */
using GalmeRo.Common.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;

public class DataQueueModel
{
	public int Id { get; set; }

	[Display(Name = "Name")]
	public string Name { get; set; }

	[Display(Name = "Description")]
	public string Description { get; set; }

	[Display(Name = "Queue_MaxProcessingTime")]
	public int MaxProcessingTime { get; set; }

	[Display(Name = "Queue_MaxExecutionTime")]
	public int MaxExecutionTime { get; set; }

	[Display(Name = "Queue_UseRetries")]
	public bool UseRetries { get; set; }

	[Display(Name = "Queue_MaxRetries")]
	public int MaxRetries { get; set; }

	[Display(Name = "Queue_RetryDelay")]
	public int RetryDelay { get; set; }

	[Display(Name = "Queue_PutRetriedElementsAtTheEnd")]
	public bool PutRetriedElementsAtTheEnd { get; set; }

	[Display(Name = "Queue_UseUniqueStrategy")]
	public bool UseUniqueStrategy { get; set; }

	/// <summary>
	/// Has no Display attribute, unlike the neighbouring settings.
	/// </summary>
	public string UniqueStatuses { get; set; }

	[Display(Name = "Queue_FailedQueueItemErrorType")]
	public QueueItemErrorType? FailedQueueItemErrorType { get; set; }

	[Display(Name = "Queue_SlaTotal")]
	public int? SlaTotal { get; set; }

	/// <summary>
	/// Nullable; it also has no Display attribute.
	/// </summary>
	public long? AccessGroupId { get; set; }
}

/// <summary>
/// Both subclasses add no members and share every field, so create and edit inputs differ only by
/// type.
/// </summary>
public class DataQueueModelCreate : DataQueueModel { }
public class DataQueueModelEdit : DataQueueModel { }
