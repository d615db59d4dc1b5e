/*
 * Table row for a scheduler entry, built from a SchedulerCustomQueryResultItem. The constructor
 * turns nullable ids into optional nested items for the work definition and workflow schema. It
 * also wraps the schedule definition in a SchedulerListScheduleTypeItem and formats the author's
 * integer time-zone offset as a UTC label. A missing access group is replaced with a placeholder.
 * The three nested classes below hold the id and name values those columns display.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class SchedulerListItem
{
    public SchedulerListItem()
    {
    }

    public SchedulerListItem(SchedulerCustomQueryResultItem schedulerQueryItem)
    {
        Id = schedulerQueryItem.Id;
        IsActive = schedulerQueryItem.IsActive;
        JobId = schedulerQueryItem.JobId;
        // Work definition and workflow schema are each optional. With no id the property is null.
        // Otherwise the id is cast from its nullable form and paired with the matching name from
        // the query row.
        WorkDefinition = schedulerQueryItem.WorkDefinitionId.HasValue
            ? new SchedulerListTaskItem((long)schedulerQueryItem.WorkDefinitionId, schedulerQueryItem.WorkDefinitionName)
            : null;
        WorkflowDefinition = schedulerQueryItem.WorkflowSchemaId.HasValue
            ? new SchedulerListProcessItem((long)schedulerQueryItem.WorkflowSchemaId, schedulerQueryItem.WorkflowSchemaName)
            : null;
        // The schedule definition is wrapped without a null check, so the query row must include
        // it.
        ScheduleDefinition = new SchedulerListScheduleTypeItem(schedulerQueryItem.ScheduleDefinition);
        // Zero is caught here and shown as plain "UTC", so the formatter below only receives
        // nonzero offsets.
        AuthorTimeZoneOffset = schedulerQueryItem.AuthorTimeZoneOffset == 0
            ? "UTC"
            : FormatAuthorTimeZoneOffsetString(schedulerQueryItem.AuthorTimeZoneOffset);
        // With no access group id the row gets a placeholder with id 0 and an empty name.
        // Otherwise the name comes from the AccessGroup navigation property, which must then be
        // non-null.
        AccessGroup = schedulerQueryItem.AccessGroupId is null
            ? new AccessGroupInfo(0, string.Empty)
            : new AccessGroupInfo((long)schedulerQueryItem.AccessGroupId, schedulerQueryItem.AccessGroup.Name);
        NextExecutionTime = schedulerQueryItem.NextExecutionTime;
        CreatedOn = schedulerQueryItem.CreatedOn;
        ModifiedOn = schedulerQueryItem.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }
    
    [ColumnDefinition(Width = 100, MinWidth = 100)]
    [ColumnSettings(FilterElements.Active, isFilterable: true, sortable: true, hasValueFilter: false)]
    public bool IsActive { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.WorkDefinition, isFilterable: true, sortable: true, hasValueFilter: false)]
    public SchedulerListTaskItem WorkDefinition { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.WorkflowSchema, isFilterable: true, sortable: true, hasValueFilter: false)]
    public SchedulerListProcessItem WorkflowDefinition { get; set; }
    
    [ColumnDefinition]
    [ColumnSettings(FilterElements.ScheduleType, isFilterable: true, sortable: true, hasValueFilter: false)]
    public SchedulerListScheduleTypeItem ScheduleDefinition { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
    public DateTime? NextExecutionTime { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.Default)]
    public string AuthorTimeZoneOffset { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    [ColumnSettings(filterElement: FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(Visible = false)]
    public string JobId { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }
    
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }

    /// <summary>
    /// A positive offset needs an explicit plus sign, while a negative one already prints its
    /// minus: 3 gives "UTC+3" and -5 gives "UTC-5". The offset is printed as a whole number with no
    /// minutes part.
    /// </summary>
    private static string FormatAuthorTimeZoneOffsetString(int authorTimeZoneOffset)
    {
        return (authorTimeZoneOffset > 0 ? $"UTC+{authorTimeZoneOffset}" : $"UTC{authorTimeZoneOffset}");
    }
}

/// <summary>
/// Id and name of the work definition shown in the scheduler row.
/// </summary>
public sealed class SchedulerListTaskItem
{
    public SchedulerListTaskItem()
    {}
    
    public SchedulerListTaskItem(long id, string name)
    {
        Id = id;
        Name = name;
    }

    public long Id { get; set; }
    
    public string Name { get; set; }
    
}

/// <summary>
/// Id and name of the workflow schema shown in the scheduler row. Unlike the other two nested
/// items, it has no parameterless constructor.
/// </summary>
public sealed class SchedulerListProcessItem
{
    public SchedulerListProcessItem(long id, string name)
    {
        Id = id;
        Name = name;
    }

    public long Id { get; set; }
    
    public string Name { get; set; }
}

/// <summary>
/// Copies only the id, name and mode of a ScheduleDefinition entity for the schedule column.
/// </summary>
public sealed class SchedulerListScheduleTypeItem
{
    public SchedulerListScheduleTypeItem()
    {}

    public SchedulerListScheduleTypeItem(
        ScheduleDefinition scheduleType)
    {
        Id = scheduleType.Id;
        Name = scheduleType.Name;
        ScheduleMode = scheduleType.ScheduleMode;
    }
    
    public long Id { get; set; }
    
    public string Name { get; set; }

    public ScheduleMode ScheduleMode { get; set; }
}
