/*
 * List row for a data queue, mapped from the DataQueue entity by the constructor, with column and
 * filter metadata on each property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class DataQueueListItem
	{
		public DataQueueListItem()
		{
		}

		/// <summary>
		/// State always starts as a zeroed DataQueueListStateItem, so both element counts read zero
		/// until something assigns them.
		/// </summary>
		public DataQueueListItem(DataQueue queue)
		{
			Id = queue.Id;
			Name = queue.Name;
			Description = queue.Description;
			State = new DataQueueListStateItem();
			// When AccessGroupId is set, the AccessGroup navigation property is dereferenced
			// directly and must already be loaded, or this line throws NullReferenceException;
			// new(...) builds an AccessGroupInfo from the group's Id and Name.
			AccessGroup = queue.AccessGroupId == null ? null : new(queue.AccessGroup.Id, queue.AccessGroup.Name);
			CreatedOn = queue.CreatedOn;
			ModifiedOn = queue.ModifiedOn;
		}

		/// <summary>
		/// Id is hidden as a column but still marked Required.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		[Required]
		public long Id { get; set; }

		[ColumnDefinition(Frozen = true)]
		[ColumnSettings(HidingDisabled = true)]
		[Required]
		public string Name { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst, MinWidth = 150)]
		[ColumnSettings]
		public string Description { get; set; }

		[ColumnDefinition(Width = 180, HeaderSort = false)]
		[ColumnSettings(hidingDisabled: true)]
		[Required]
		public DataQueueListStateItem State { get; set; }

		[ColumnDefinition(Width = 230, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.AccessGroup, true, false, false)]
		public AccessGroupInfo AccessGroup { get; set; }

		[ColumnDefinition(Width = 150)]
		public DateTime CreatedOn { get; set; }

		[ColumnDefinition(Width = 150)]
		public DateTime? ModifiedOn { get; set; }
		
		[ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
		[ColumnSettings(fixedPosition: true, hidingDisabled: true)]
		public string ServiceField { get; set; }
	}
}
