/*
 * One row of the workflow list, as a plain property bag with no constructor or logic. It holds the
 * workflow's own data, details of its latest instance, and its access group, each tagged with
 * column and filter attributes. The latest-instance fields are nullable and stay null when unset.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;
using System;
namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class WorkflowListItem
	{
		[ColumnDefinition(Visible = false)]
		public int Id { get; set; }

		[ColumnDefinition(Frozen = true)]
		[ColumnSettings(false, false, HidingDisabled = true)]
		public string Name { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string Description { get; set; }

		[ColumnDefinition(Width = 150, Responsive = ColumnResponsivePriority.HiddenFirst)]
		public DateTime CreatedOn { get; set; }

		[ColumnDefinition(Width = 150)]
		public DateTime? ModifiedOn { get; set; }

		/// <summary>
		/// These three Last properties describe a single most recent instance. Whoever fills the
		/// row should set them together from the same instance.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public Guid? LastInstanceId { get; set; }

		[ColumnDefinition(Width = 150, MinWidth = 150)]
		[ColumnSettings(FilterElements.ProcessStatus, true, false, false)]
		public WorkflowStatuses? LastStatus { get; set; }

		[ColumnDefinition(Visible = false)]
		[ColumnSettings(true, true)]
		public DateTime? LastStatusTime { get; set; }

		[ColumnDefinition(Visible = false)]
		[ColumnSettings(true, true)]
		public string Version { get; set; }

		/// <summary>
		/// The visible name is paired with the hidden AccessGroupId below, so filtering and display
		/// can use different forms of the same group.
		/// </summary>
		[ColumnDefinition(Width = 180, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.AccessGroup, true, false, false)]
		public string AccessGroupName { get; set; }

		[ColumnDefinition(Visible = false)]
		public long? AccessGroupId { get; set; }

		[ColumnDefinition(Width = 110, MinWidth = 110, HeaderSort = false, Frozen = true)]
		[ColumnSettings(true, true)]
		public string ServiceField { get; set; }
	}
}
