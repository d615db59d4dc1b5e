/*
 * One row of a workflow run history list, as a plain property bag with no constructor or logic.
 * Hidden ids identify the schema and instance behind each row, while visible properties carry
 * name, start type, status, period and message. Each property carries column and filter
 * attributes.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;
using System;
namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class WorkflowHistoryListItem
	{
		[ColumnDefinition(Visible = false)]
		public int Id { get; set; }

		[ColumnDefinition(Visible = false)]
		public long WorkflowSchemaId { get; set; }

		/// <summary>
		/// A hidden instance Guid alongside the integer Id lets a row point at the specific run.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public Guid WorkflowInstanceId { get; set; }

		[ColumnDefinition(Visible = false)]
		public bool IsWorkflowDeleted { get; set; }

        [ColumnDefinition(Frozen = true)]
		[ColumnSettings(true, false)]
		public string WorkflowName { get; set; }

		[ColumnDefinition(Width = 150, Responsive = ColumnResponsivePriority.HiddenFirst)]
		[ColumnSettings(FilterElements.WorkflowStartType, false, false, false)]
		public WorkflowStartTypes StartType { get; set; }

		/// <summary>
		/// Nullable, so a run may have no status recorded yet.
		/// </summary>
		[ColumnDefinition(Width = 150)]
		[ColumnSettings(FilterElements.ProcessStatus, true, false, false)]
		public ProcessStatus? Status { get; set; }

		[ColumnDefinition(Width = 150, Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.Period, true, false, false)]
		public DateTime StartTime { get; set; }

		/// <summary>
		/// Null while the run has no end time.
		/// </summary>
		[ColumnDefinition(Width = 150, Responsive = ColumnResponsivePriority.HiddenFirst)]
		public DateTime? EndTime { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(false, false)]
		public string Message { get; set; }

        [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
        [ColumnSettings(true, true)]
        public string ServiceField { get; set; }
    }
}
