/*
 * One row of a workflow activity log as a plain property bag with no constructor or logic. It ties
 * each entry to its schema, instance and activity by id, with user, timing and comment text.
 * Unlike the other list rows here, the class is not sealed, and StartType is a plain string rather
 * than an enum.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System;
namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public class WorkflowLogListItem
	{
		[ColumnDefinition(Visible = false)]
		public int Id { get; set; }

		[ColumnDefinition(Visible = false)]
		public long WorkflowSchemaId { get; set; }

		[ColumnDefinition(Width = 50)]
		[ColumnSettings(false, false)]
		public Guid WorkflowInstanceId { get; set; }

		[ColumnDefinition(Visible = false)]
		public bool IsWorkflowDeleted { get; set; }

		[ColumnDefinition(Width = 100)]
		[ColumnSettings(true, false)]
		public string WorkflowName { get; set; }

		[ColumnDefinition]
		[ColumnSettings(false, false)]
		public string User { get; set; }

		[ColumnDefinition]
		[ColumnSettings(false, false)]
		public string StartType { get; set; }

		/// <summary>
		/// Both times are nullable here, unlike the history row's required StartTime, so an entry
		/// may lack either.
		/// </summary>
		[ColumnDefinition(Width = 150, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.Period, true, false, false)]
		public DateTime? StartTime { get; set; }

		[ColumnDefinition(Width = 150, Responsive = ColumnResponsivePriority.HiddenFirst)]
		public DateTime? EndTime { get; set; }

		[ColumnDefinition(Width = 170)]
		public string ActivityName { get; set; }

		/// <summary>
		/// The activity Guid, together with WorkflowInstanceId, identifies which step in which run
		/// produced the entry.
		/// </summary>
		[ColumnDefinition(Width = 290, Responsive = ColumnResponsivePriority.HiddenFirst)]
		[ColumnSettings(false, false)]
		public Guid ActivityId { get; set; }

		[ColumnDefinition]
		public string Comment { get; set; }
	}
}
