/*
 * Builds a lighter work definition row for the UI list from a query row. It adds an agent group
 * count and a success rating computed from the last ten work items, in place of the full agent and
 * queue details. Nested project, queue and agent shapes are declared after it. As in the fuller
 * list row, only the query-row constructor derives values, and the parameterless constructors
 * leave defaults.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public sealed class WorkDefinitionUiListItem
	{
		public WorkDefinitionUiListItem()
		{
		}

		/// <summary>
		/// Last10WorkItems must not be null, because it is enumerated up to three times to rate
		/// success.
		/// </summary>
		public WorkDefinitionUiListItem(WorkDefinitionUiQueryResultItem workDefinitionData)
		{
			Id = workDefinitionData.Id;
			Name = workDefinitionData.Name;
			Description = workDefinitionData.Description;
			// A work definition stored without agent groups (null) yields zero, as an empty array does.
			RelatedAgentGroupCount = workDefinitionData.RelatedAgentGroupIds?.Length ?? 0;

			// A project object is always created, so Project is never null here.
			Project = new WorkDefinitionUiListProjectItem
			{
				Id = workDefinitionData.ProjectId,
				Name = workDefinitionData.ProjectName,
			};

			Queue = workDefinitionData.QueueId == null ? null : new WorkDefinitionUiListQueueItem
			{
				Id = workDefinitionData.QueueId.Value,
				Name = workDefinitionData.QueueName,
			};

			// No items gives Undefined. Any Failed or TimedOut item gives Partial if at least one
			// item Succeeded and None otherwise. No failures gives Full, even when items are still
			// in progress. For example, [Succeed, Failed] gives Partial, [Failed, TimedOut] gives
			// None, and [Succeed, InProgress] gives Full.
			Success = !workDefinitionData.Last10WorkItems.Any()
				? WorkSuccess.Undefined
				: workDefinitionData.Last10WorkItems.Any(a =>
						a.WorkStatus == WorkStatus.TimedOut || a.WorkStatus == WorkStatus.Failed)
					? workDefinitionData.Last10WorkItems.Any(a =>
						a.WorkStatus == WorkStatus.Succeed)
						? WorkSuccess.Partial
						: WorkSuccess.None
					: WorkSuccess.Full;

			CurrentWorkItemId = workDefinitionData.CurrentWorkItemId;
			// Without a current work item the status reads New, yet StatusTime is still copied
			// unchanged from the query row.
			Status = workDefinitionData.CurrentWorkItemId == null
				? WorkStatus.New
				: workDefinitionData.Status;
			StatusTime = workDefinitionData.StatusTime;

			AccessGroup = workDefinitionData.AccessGroupId == null ? null : new AccessGroupInfo(workDefinitionData.AccessGroupId.Value, workDefinitionData.AccessGroupName);
		}

		[ColumnDefinition(Visible = false)]
		public long Id { get; set; }

		[ColumnDefinition(Frozen = true)]
		[ColumnSettings(false, false, HidingDisabled = true)]
		public string Name { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string Description { get; set; }

		[ColumnDefinition(HeaderSort = false)]
		[ColumnSettings(FilterElements.AgentGroup, true, true, true)]
		public int RelatedAgentGroupCount { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.Project, false, false, false)]
		public WorkDefinitionUiListProjectItem Project { get; set; }

		[ColumnDefinition(TitleFormatter = "html")]
		[ColumnSettings(FilterElements.WorkQueue, false, false, false)]
		public WorkDefinitionUiListQueueItem Queue { get; set; }

		[ColumnDefinition(HeaderSort = false)]
		[ColumnSettings(false, true)]
		public WorkSuccess Success { get; set; }

		[ColumnDefinition(Visible = false)]
		public long? CurrentWorkItemId { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.WorkStatus, true, false, false)]
		public WorkStatus? Status { get; set; }

		[ColumnDefinition]
		public DateTime? StatusTime { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.AccessGroup, true, false, false)]
		public AccessGroupInfo AccessGroup { get; set; }

		[ColumnDefinition(Width = 112, MinWidth = 112, HeaderSort = false, Frozen = true)]
		[ColumnSettings(true, true)]
		public string ServiceField { get; set; }
	}

	public sealed class WorkDefinitionUiListAgentItem
	{
		public WorkDefinitionUiListAgentItem()
		{
		}

		/// <summary>
		/// An agent absent from the status map is treated as disconnected rather than causing a
		/// lookup failure.
		/// </summary>
		public WorkDefinitionUiListAgentItem(Agent agent, Dictionary<long, bool> agentConnectionStatuses)
		{
			Id = agent.Id;
			Name = agent.Name;
			IsConnectedStatus = agentConnectionStatuses.ContainsKey(agent.Id) && agentConnectionStatuses[agent.Id];
			Action = agent.Action;
		}

		public long Id { get; set; }

		public string Name { get; set; }

		public bool IsConnectedStatus { get; set; }

		public AgentAction? Action { get; set; }
	}

	public sealed class WorkDefinitionUiListProjectItem
	{
		public WorkDefinitionUiListProjectItem()
		{
		}

		public WorkDefinitionUiListProjectItem(RpaProject project)
		{
			Id = project.Id;
			Name = project.Name;
		}

		public long Id { get; set; }

		public string Name { get; set; }
	}

	public sealed class WorkDefinitionUiListQueueItem
	{
		public WorkDefinitionUiListQueueItem()
		{
		}

		public WorkDefinitionUiListQueueItem(WorkQueue queue)
		{
			Id = queue.Id;
			Name = queue.Name;
		}

		public long Id { get; set; }

		public string Name { get; set; }
	}
}
