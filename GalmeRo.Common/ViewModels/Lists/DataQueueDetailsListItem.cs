/*
 * Detail row for one queue item, built from either the stored entity or the query model. Both
 * constructors copy the same fields, rename the retry count, deadline, postpone date and error
 * comment to the row's names, and derive the cancel flag from the item's status. Property
 * attributes set column width, freezing, responsive hiding and which columns offer filters.
 */
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System;

namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class DataQueueDetailsListItem
	{
		/// <summary>
		/// Leaves every property at its default value.
		/// </summary>
		public DataQueueDetailsListItem()
		{
		}

		/// <summary>
		/// Entity mapping; unlike the model overload it never sets UpdateTime, which therefore
		/// stays at DateTime.MinValue.
		/// </summary>
		public DataQueueDetailsListItem(DataQueueItem record)
		{
			Id = record.Id;
			Status = record.Status;
			// Plain cast with no range check: a stored priority outside the enum's named values
			// still converts, and ToString on it then gives the bare number.
			Priority = (QueueItemPriority)record.Priority;
			CurrentRetryAmount = record.CurrentRetryNumber;
			DeadlineTime = record.DeadlineDate;
			PostponeTime = record.PostponeDate;
			CreationTime = record.CreationTime;
			ProcessEndTime = record.ProcessEndTime;
			Comment = record.Comment;
			Reference = record.Reference;
			ErrorType = record.ErrorType;
			ErrorMessage = record.ErrorComment;
			InputData = record.InputData;
			Data = record.Data;
			Table = record.Table;
			// True only when the status appears in QueueItemStatuses.AvailableForCancellation; it
			// is computed here on construction rather than read from the record.
			IsCanBeCanceled = QueueItemStatuses.AvailableForCancellation.Contains(record.Status);
		}

		/// <summary>
		/// Same mapping as the entity overload plus UpdateTime; ErrorDetails, QueueId and
		/// AccessGroupId on the model are not copied into the row.
		/// </summary>
		public DataQueueDetailsListItem(DataQueueItemModel record)
		{
			Id = record.Id;
			Status = record.Status;
			Priority = (QueueItemPriority)record.Priority;
			CurrentRetryAmount = record.CurrentRetryNumber;
			DeadlineTime = record.DeadlineDate;
			PostponeTime = record.PostponeDate;
			CreationTime = record.CreationTime;
			UpdateTime = record.UpdateTime;
			ProcessEndTime = record.ProcessEndTime;
			Comment = record.Comment;
			Reference = record.Reference;
			ErrorType = record.ErrorType;
			ErrorMessage = record.ErrorComment;
			InputData = record.InputData;
			Data = record.Data;
			Table = record.Table;
			IsCanBeCanceled = QueueItemStatuses.AvailableForCancellation.Contains(record.Status);
		}
		/// <summary>
		/// Id is pinned: fixed width 80, frozen, and fixedPosition in the column settings.
		/// </summary>
		[ColumnDefinition(Width = 80, Frozen = true)]
		[ColumnSettings(fixedPosition: true)]
		public long Id { get; set; }

		[ColumnDefinition(MinWidth = 120)]
		[ColumnSettings(FilterElements.QueueItemStatus, true, true, false)]
		public QueueItemStatus Status { get; set; }

		[ColumnDefinition(MinWidth = 120, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.QueueItemPriority, false, false, false)]
		public QueueItemPriority Priority { get; set; }

		[ColumnDefinition(MinWidth = 120, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings]
		public int? CurrentRetryAmount { get; set; }

		[ColumnDefinition(MinWidth = 125, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings]
		public DateTime? DeadlineTime { get; set; }

		[ColumnDefinition(MinWidth = 125, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings]
		public DateTime? PostponeTime { get; set; }

		[ColumnDefinition(Width = 125)]
		[ColumnSettings(FilterElements.Period, true, false, false)]
		public DateTime CreationTime { get; set; }

		[ColumnDefinition(Width = 125)]
		[ColumnSettings(FilterElements.QueueItemUpdatePeriod, false, false, false)]
		public DateTime UpdateTime { get; set; }

		[ColumnDefinition(Width = 125)]
		[ColumnSettings]
		public DateTime? ProcessEndTime { get; set; }

		[ColumnDefinition(MinWidth = 100, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings]
		public string Comment { get; set; }

		[ColumnDefinition(MinWidth = 100, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings]
		public string Reference { get; set; }

		[ColumnDefinition(MinWidth = 100)]
		[ColumnSettings(FilterElements.QueueItemErrorType, false, false, false)]
		public QueueItemErrorType? ErrorType { get; set; }

		[ColumnDefinition(MinWidth = 100, Responsive = ColumnResponsivePriority.HiddenFirst)]
		[ColumnSettings]
		public string ErrorMessage { get; set; }

		/// <summary>
		/// InputData, Data, Table and IsCanBeCanceled are carried in the row but hidden as columns.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public string InputData { get; set; }

		[ColumnDefinition(Visible = false)]
		public string Data { get; set; }

		[ColumnDefinition(Visible = false)]
		public string Table { get; set; }

		[ColumnDefinition(Visible = false)]
		public bool IsCanBeCanceled { get; set; }
		
		/// <summary>
		/// ServiceField is never assigned by either constructor; its column is frozen, unsortable,
		/// can't be hidden and keeps a fixed position.
		/// </summary>
		[ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
		[ColumnSettings(fixedPosition: true, hidingDisabled: true)]
		public string ServiceField { get; set; }
	}
}
