/*
 * Flattens one work item query row into a list row. Scalar fields are copied as they are, and the
 * launching user, work definition, queue and agent become small Id/Name objects. Queue and agent
 * appear only when the row has their ids. The attributes on each property configure its column and
 * filter, and neither constructor fills ServiceField.
 */
using System;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists
{
    [ColumnSettings(FilterElements.SearchTerm, true, false)]
    public sealed class WorkItemListItem
    {
        /// <summary>
        /// The parameterless constructor leaves every nested object null, whereas the mapping
        /// constructor always creates UserLaunch and WorkDefinition.
        /// </summary>
        public WorkItemListItem(){}
        
        public WorkItemListItem(WorkItemCustomQueryResultItem model)
        {
            Id = model.Id;
            StartType = model.StartType;
            WorkStatus = model.WorkStatus;
            EntryTime = model.EntryTime;
            LastStartTime = model.LastStartTime;
            ProcessEndTime = model.ProcessEndTime;
            // Always created; a null user id or name becomes an empty string, so a row without a
            // launching user still has a non-null object with empty values.
            UserLaunch = new WorkItemsListUserLaunchItem
            {
                Id = model.UserLaunchId ?? "",
                Name = model.UserLaunchName ?? ""
            };
            // Always created, with the id and name copied as given and no substitution for a null
            // name.
            WorkDefinition = new WorkItemsListWorkDefinitionItem
            {
                Id = model.WorkDefinitionId,
                Name = model.WorkDefinitionName
            };
            // Null when the row has no DataQueueId; otherwise the id value and the queue name are
            // copied, and the name may itself be null.
            Queue = model.DataQueueId.HasValue
                ? new WorkItemsListQueueItem
                {
                    Id = model.DataQueueId.Value,
                    Name = model.DataQueueName
                }
                : null;
            // Follows the same rule as Queue: for example, AgentId 7 gives an Agent with Id 7 and
            // the row's agent name, and a null AgentId gives a null Agent.
            Agent = model.AgentId.HasValue
                ? new WorkItemsListAgentItem
                {
                    Id = model.AgentId.Value,
                    Name = model.AgentName
                }
                : null;
            AgentVersion = model.AgentVersion;
            IsSoftStopActive = model.IsSoftStopActive;
        }
        
        [ColumnDefinition(Visible = true, Frozen = true), ColumnSettings(true, false)]
        public long Id { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.StartType)]
        public StartType StartType { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.WorkStatus)]
        public WorkStatus WorkStatus { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.Period)]
        public DateTime EntryTime { get; set; }
        
        [ColumnDefinition]
        public DateTime? LastStartTime { get; set; }
        
        [ColumnDefinition, ColumnSettings(true, false)]
        public DateTime? ProcessEndTime { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.User)]
        public WorkItemsListUserLaunchItem UserLaunch { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.WorkDefinition)]
        public WorkItemsListWorkDefinitionItem WorkDefinition { get; set; }

        [ColumnDefinition, ColumnSettings(FilterElements.Queue, true, false)]
        public WorkItemsListQueueItem Queue { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.Agent, true, false)]
        public WorkItemsListAgentItem Agent { get; set; }
        
        [ColumnDefinition]
        public string AgentVersion { get; set; }
        
        /// <summary>
        /// Hidden column, so each row still carries the soft-stop flag from the query without
        /// showing it.
        /// </summary>
        [ColumnDefinition(Visible = false)]
        public bool IsSoftStopActive { get; set; }
        
        /// <summary>
        /// Stays null from both constructors; its attribute fixes the width at 95, freezes the
        /// column and turns off header sorting.
        /// </summary>
        [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true), ColumnSettings(true, true)]
        public string ServiceField { get; set; }
    }

    /// <summary>
    /// Small Id/Name holders used as the values of the nested columns above.
    /// </summary>
    public sealed class WorkItemsListWorkDefinitionItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class WorkItemsListQueueItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class WorkItemsListAgentItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Unlike the other holders, the launching user's Id is a string, which matches the
    /// empty-string fallback in the mapping constructor.
    /// </summary>
    public sealed class WorkItemsListUserLaunchItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
