/*
 * Flattens one work definition query row into a list row whose agent, project, queue and status
 * values are the smaller classes declared after it. Only the query-row constructor derives values.
 * The parameterless constructors leave every property at its default for the caller to fill. The
 * agent, project and queue classes also have constructors that build from entity objects instead
 * of query rows, and the queue one can count work items itself. Each list-row property carries
 * column and filter attributes.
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
	public sealed class WorkDefinitionListItem
	{
		public WorkDefinitionListItem()
		{
		}

		/// <summary>
		/// Copies scalar fields directly and builds the nested objects from the flat query columns.
		/// Several hidden flat properties below are left unset here.
		/// </summary>
		public WorkDefinitionListItem(WorkDefinitionQueryResultItem workDefinitionData)
		{
			Id = workDefinitionData.Id;
			Name = workDefinitionData.Name;
			Description = workDefinitionData.Description;
			// With no current work item the row reads New with no time, whatever the stored status
			// is. Otherwise the time is EndTime when present, else StartTime. For example,
			// StartTime 10:00 with EndTime null gives 10:00; adding EndTime 10:05 gives 10:05.
			Status = workDefinitionData.CurrentWorkItemId == null
				? new WorkDefinitionListStatusItem(WorkStatus.New, null)
				: new WorkDefinitionListStatusItem(
					workDefinitionData.Status,
					workDefinitionData.EndTime ?? workDefinitionData.StartTime);
			CurrentWorkItemId = workDefinitionData.CurrentWorkItemId;

			// A project object is always built, even if the project columns are empty, so Project
			// is never null after this constructor.
			Project = new WorkDefinitionListProjectItem
			{
				Id = workDefinitionData.ProjectId,
				Name = workDefinitionData.ProjectName,
				UsedVersion = workDefinitionData.ProjectUsedVersion,
			};

			QueueId = workDefinitionData.QueueId;
			// Queue is null when the row has no queue. Missing counts become 0, so a queue with a
			// null new count shows 0 new elements.
			Queue = workDefinitionData.QueueId == null ? null : new WorkDefinitionListQueueItem
			{
				Id = workDefinitionData.QueueId.Value,
				Name = workDefinitionData.QueueName,
				NewElementsCount = workDefinitionData.QueueNewCount ?? default,
				ProcessingElementsCount = workDefinitionData.QueueProcessingCount ?? default
			};

			// Each agent row must carry an Id, because Value on a null Id throws. DistinctBy keeps
			// the first item per Id, so two joined rows for agent 5 yield one entry. Null Agents
			// gives an empty list rather than null.
			Agents = workDefinitionData.Agents != null
				? workDefinitionData.Agents
					.Select(a => new WorkDefinitionListAgentItem
					{
						Id = a.Id!.Value,
						Name = a.Name,
						Action = a.Action,
						IsConnectedStatus = a.IsConnected,
						HostName = a.HostName,
						ConnectedAgentsCount = a.ConnectedAgentsCount,
						AgentsLimit = a.AgentsLimit,
					})
					.DistinctBy(d => d.Id).ToList()
				: [];

			// The access group is built only when its id is present. The name is passed through
			// even if it is null.
			AccessGroup = workDefinitionData.AccessGroupId == null
				? null
				: new AccessGroupInfo(
					workDefinitionData.AccessGroupId.Value,
					workDefinitionData.AccessGroupName);

			CreatedOn = workDefinitionData.CreatedOn;
			ModifiedOn = workDefinitionData.ModifiedOn;
		}

		[ColumnDefinition(Visible = false)]
        public long Id { get; set; }

		[ColumnDefinition(Frozen = true)]
		[ColumnSettings(false, false, HidingDisabled = true)]
        public string Name { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string Description { get; set; }

		[ColumnDefinition(Visible = false)]
		public long? CurrentWorkItemId { get; set; }

		[ColumnDefinition(Width = 150, HeaderSort = false)]
		[ColumnSettings(FilterElements.Agent, true, true, true)]
		public List<WorkDefinitionListAgentItem> Agents { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.Project, false, false, false)]
		public WorkDefinitionListProjectItem Project { get; set; }

		[ColumnDefinition(Width = 170, TitleFormatter = "html")]
		[ColumnSettings(FilterElements.WorkQueue, false, false, false)]
		public WorkDefinitionListQueueItem Queue { get; set; }

		[ColumnDefinition(Width = 150)]
		[ColumnSettings(FilterElements.WorkStatus, true, false, false)]
		public WorkDefinitionListStatusItem Status { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		[ColumnSettings(FilterElements.AccessGroup, true, false, false)]
		public AccessGroupInfo AccessGroup { get; set; }

		/// <summary>
		/// The constructor never sets this, so it stays false unless a caller assigns it.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public bool IsSoftStopActive { get; set; }

		[ColumnDefinition(Width = 150)]
		public DateTime CreatedOn { get; set; }

		[ColumnDefinition(Width = 150)]
		public DateTime? ModifiedOn { get; set; }

		[ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
		[ColumnSettings(true, true)]
		public string ServiceField { get; set; }

		/// <summary>
		/// The constructor does not fill this hidden property or the flat project and queue fields
		/// that follow it, except QueueId. They stay default unless set elsewhere.
		/// </summary>
		[ColumnDefinition(Visible = false)]
		public DateTime? StartTime { get; set; }
		[ColumnDefinition(Visible = false)]
		public DateTime? EndTime { get; set; }
		[ColumnDefinition(Visible = false)]
		public int ProjectId { get; set; }
		[ColumnDefinition(Visible = false)]
		public string ProjectName { get; set; }
		[ColumnDefinition(Visible = false)]
		public string ProjectUsedVersion { get; set; }
		[ColumnDefinition(Visible = false)]
		public long? QueueId { get; set; }
		[ColumnDefinition(Visible = false)]
		public string QueueName { get; set; }
		[ColumnDefinition(Visible = false)]
		public int? QueueNewCount { get; set; }
		[ColumnDefinition(Visible = false)]
		public int? QueueProcessingCount { get; set; }
	}

	public sealed class WorkDefinitionListAgentItem
	{
		public WorkDefinitionListAgentItem()
		{
		}

		/// <summary>
		/// An agent missing from the status map counts as disconnected rather than throwing.
		/// HostName and the two counts keep their defaults of null and 0.
		/// </summary>
		public WorkDefinitionListAgentItem(Agent agent, Dictionary<long, bool> agentConnectionStatuses)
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

		public string HostName { get; set; }

		public int ConnectedAgentsCount { get; set; }

		public int AgentsLimit { get; set; }
	}

	public sealed class WorkDefinitionListProjectItem
	{
		public WorkDefinitionListProjectItem()
		{
		}

		public WorkDefinitionListProjectItem(RpaProject project, string usedProjectVersion)
		{
			Id = project.Id;
			Name = project.Name;
			UsedVersion = usedProjectVersion;
		}

		public long Id { get; set; }

		public string Name { get; set; }

		public string UsedVersion { get; set; }
	}

	public sealed class WorkDefinitionListQueueItem
	{
		public WorkDefinitionListQueueItem()
		{
		}

		public WorkDefinitionListQueueItem(WorkQueue queue, int newElementsCount, int processingElementsCount)
		{
			Id = queue.Id;
			Name = queue.Name;
			NewElementsCount = newElementsCount;
			ProcessingElementsCount = processingElementsCount;
		}

		/// <summary>
		/// Derives both counts by scanning queue.Works: items in New and items in InProgress. Works
		/// must be loaded and non-null, and other statuses are counted in neither.
		/// </summary>
		public WorkDefinitionListQueueItem(WorkQueue queue) : this(queue, queue.Works.Count(c => c.WorkStatus == WorkStatus.New), queue.Works.Count(c => c.WorkStatus == WorkStatus.InProgress))
		{
		}

		public long Id { get; set; }

		public string Name { get; set; }

		public int NewElementsCount { get; set; }

		public int ProcessingElementsCount { get; set; }
	}

	public sealed class WorkDefinitionListStatusItem
	{
		public WorkDefinitionListStatusItem()
		{
		}

		/// <summary>
		/// Both values may be null. The list row passes a null time for definitions that have never
		/// run.
		/// </summary>
		public WorkDefinitionListStatusItem(WorkStatus? status, DateTime? statusTime)
		{
			Status = status;
			StatusTime = statusTime;
		}

		public WorkStatus? Status { get; set; }

		public DateTime? StatusTime { get; set; }
	}
}
