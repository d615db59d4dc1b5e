/*
 * Flat query shape for one queue item, read by the DataQueueDetailsListItem constructor that takes
 * it; that constructor copies everything except ErrorDetails, QueueId and AccessGroupId.
 */
using GalmeRo.Common.Models.Enums;
using System;

namespace GalmeRo.Common.ViewModels.Lists
{
	public class DataQueueItemModel
	{
		public long Id { get; set; }

		public QueueItemStatus Status { get; set; }

		/// <summary>
		/// Kept as int here; the list item casts it to QueueItemPriority without checking the
		/// range.
		/// </summary>
		public int Priority { get; set; }

		public int? CurrentRetryNumber { get; set; }

		public DateTime? DeadlineDate { get; set; }

		public DateTime? PostponeDate { get; set; }

		public DateTime CreationTime { get; set; }

		public DateTime UpdateTime { get; set; }

		public DateTime? ProcessEndTime { get; set; }

		public string Comment { get; set; }

		public string Reference { get; set; }

		public QueueItemErrorType? ErrorType { get; set; }

		public string ErrorComment { get; set; }

		public string ErrorDetails { get; set; }

		public string InputData { get; set; }

		public string Data { get; set; }

		public string Table { get; set; }

		public long QueueId { get; set; }

		public long? AccessGroupId { get; set; }
	}
}
