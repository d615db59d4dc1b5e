/*
 * Event log row with no mapping logic. It is filled through its setters, and the attributes alone
 * decide column visibility, freezing, widths and which columns offer filters.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System;

namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, false, false, false)]
	public sealed class EventLogListItem
	{
		public EventLogListItem()
		{
		}

		[ColumnDefinition(Visible = false)]
		public long Id { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.EventType, true, false, false)]
		public string EventType { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.Status, true, true, false)]
		public string Status { get; set; }

		[ColumnDefinition]
		[ColumnSettings(fixedPosition: true)]
		public DateTime CreatedOn { get; set; }

		[ColumnDefinition]
		public DateTime? ProcessedDate { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string RelatedEntity { get; set; }

		/// <summary>
		/// The related entity's type and id are hidden columns kept beside the visible
		/// RelatedEntity text.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public string RelatedEntityType { get; set; }

		[ColumnDefinition(Visible = false)]
		public long? RelatedEntityId { get; set; }

		[ColumnDefinition]
		public bool HasError { get; set; }
		
		/// <summary>
		/// Nothing here assigns ServiceField; its column is frozen, unsortable and can't be hidden.
		/// </summary>
		[ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
		[ColumnSettings(fixedPosition: true, hidingDisabled: true)]
		public string ServiceField { get; set; }
	}
}
