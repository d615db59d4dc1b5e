/*
 * Row for an event subscription in a list, filled through its setters. The attributes freeze Name,
 * mark Description first and the author and dates second for responsive hiding, and put filters on
 * event type, handler type and access group.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System;

namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class EventSubscriptionListItem
	{
		public EventSubscriptionListItem()
		{
		}

		[ColumnDefinition(Visible = false)]
		public long Id { get; set; }

		[ColumnDefinition(Frozen = true)]
		[ColumnSettings(fixedPosition: true)]
		public string Name { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string Description { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public string Author { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.EventType, true, false, false)]
		public string EventType { get; set; }

		/// <summary>
		/// ObservableEntityId, ObservableEntityStatusName and HandlerEntityId travel with the row
		/// only as hidden columns.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public string ObservableEntityId { get; set; }

		[ColumnDefinition(Visible = false)]
		public string ObservableEntityStatusName { get; set; }

		[ColumnDefinition]
		public bool IsActive { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.HandlerType, true, false, false)]
		public string HandlerType { get; set; }

		[ColumnDefinition(Visible = false)]
		public string HandlerEntityId { get; set; }

		/// <summary>
		/// Access group is plain text here, unlike the AccessGroupInfo object used by
		/// DataQueueListItem.
		/// </summary>
		[ColumnDefinition]
		[ColumnSettings(FilterElements.AccessGroup, true, false, false)]
		public string AccessGroup { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public DateTime CreatedOn { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public DateTime? ModifiedOn { get; set; }
		
		/// <summary>
		/// ServiceField is not set by any code shown; its column is frozen, unsortable and can't be
		/// hidden.
		/// </summary>
		[ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
		[ColumnSettings(fixedPosition: true, hidingDisabled: true)]
		public string ServiceField { get; set; }
	}
}
