/*
 * Maps one work item log query row into a list row. Id, level, time and message are copied, and
 * the work definition, project and agent each become an Id/Name object that the mapping
 * constructor always creates. WorkItemId ties the line to its work item. Nullable reference
 * warnings are disabled for the whole file.
 */
using System;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

#nullable disable
namespace GalmeRo.Common.ViewModels.Lists
{
    [ColumnSettings(FilterElements.SearchTerm, true, false)]
    public class WorkItemLogListItem
    {
        /// <summary>
        /// The parameterless constructor leaves WorkDefinition, Project and Agent null, so code
        /// that reads them must allow for rows built this way.
        /// </summary>
        public WorkItemLogListItem(){}
        
        public WorkItemLogListItem(WorkItemLogCustomQueryResultItem workItemLogCustomQueryResultItem)
        {
            Id = workItemLogCustomQueryResultItem.Id;
            Level = workItemLogCustomQueryResultItem.Level;
            Time = workItemLogCustomQueryResultItem.Time;
            Message = workItemLogCustomQueryResultItem.Message;
            WorkDefinition = new WorkItemLogsListWorkDefinitionItem()
            {
                Id = workItemLogCustomQueryResultItem.WorkDefinitionId,
                Name = workItemLogCustomQueryResultItem.WorkDefinitionName
            };
            Project = new WorkItemLogsListProjectItem()
            {
                Id = workItemLogCustomQueryResultItem.ProjectId,
                Name = workItemLogCustomQueryResultItem.ProjectName
            };
            // Agent is always created here, even when the agent fields are empty, whereas the work
            // item list sets Agent to null when no agent id is present.
            Agent = new WorkItemLogsListAgentItem() {Id = workItemLogCustomQueryResultItem.AgentId, Name = workItemLogCustomQueryResultItem.AgentName };
            WorkItemId = workItemLogCustomQueryResultItem.WorkItemId;
        }
        
        /// <summary>
        /// Hidden column, so the log id travels with the row without being displayed.
        /// </summary>
        [ColumnDefinition(Visible = false)]
        public long Id { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.LogLevel, true, false)]
        public LogLevel Level { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.Period)]
        public DateTime Time { get; set; }
        
        [ColumnDefinition, ColumnSettings(false, false, HidingDisabled = true)]
        public string Message { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.WorkDefinition, false, false)]
        public WorkItemLogsListWorkDefinitionItem WorkDefinition { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.Project, false, false)]
        public WorkItemLogsListProjectItem Project { get; set; }
        
        [ColumnDefinition, ColumnSettings(FilterElements.Agent, true, false)]
        public WorkItemLogsListAgentItem Agent { get; set; }
        
        /// <summary>
        /// A plain column holding the work item id, with no filter attribute, unlike the other
        /// linked fields.
        /// </summary>
        [ColumnDefinition]
        public long WorkItemId { get; set; }
    }

    public sealed class WorkItemLogsListWorkDefinitionItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
    
    public sealed class WorkItemLogsListProjectItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class WorkItemLogsListAgentItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
