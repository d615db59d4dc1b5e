/*
 * Row for an event type in a list, filled through setters, with Name frozen, Name and DisplayName
 * held in fixed positions, and filters on category, active flag and access group.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System;

namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class EventTypeListItem
	{
		public EventTypeListItem()
		{
		}

		/// <summary>
		/// Id travels with the row but is not shown as a column.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public long Id { get; set; }

		[ColumnDefinition(Frozen = true)]
		[ColumnSettings(fixedPosition: true)]
		public string Name { get; set; }

		[ColumnDefinition]
		[ColumnSettings(fixedPosition: true)]
		public string DisplayName { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.Category, true, true, false)]
		public string Category { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string Description { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.IsActive, true, true, false)]
		public bool IsActive { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.AccessGroup, true, false, false)]
		public string AccessGroup { get; set; }

		/// <summary>
		/// Creation date and author are both in the second group to be hidden responsively.
		/// </summary>
		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public DateTime CreatedOn { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public string CreatedBy { get; set; }
		
		/// <summary>
		/// ServiceField has no value source here; its column is frozen, unsortable and can't be
		/// hidden.
		/// </summary>
		[ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
		[ColumnSettings(fixedPosition: true, hidingDisabled: true)]
		public string ServiceField { get; set; }
	}
}
