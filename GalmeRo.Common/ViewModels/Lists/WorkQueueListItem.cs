/*
 * Builds a queue list row from a WorkQueueViewModel. It flags the default queue by comparing ids
 * with a constant, flattens licenses to their names, and wraps the access group only when one is
 * set. It also copies the new and processing counts into a WorkQueueState, and leaves ServiceField
 * unset.
 */
using System;
using System.Linq;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, true, false)]
public sealed class WorkQueueListItem
{
    public WorkQueueListItem(){}
    
    public WorkQueueListItem(WorkQueueViewModel workQueueViewModel)
    {
        Id = workQueueViewModel.Id;
        // True only when this queue's Id equals WorkQueues.DefaultWorkQueueId.
        IsDefault = WorkQueues.DefaultWorkQueueId == workQueueViewModel.Id;
        WorkQueueName = workQueueViewModel.Name;
        WorkQueueDescription = workQueueViewModel.WorkQueueDescription;
        WorkQueueType = workQueueViewModel.WorkQueueType;
        // Projects each license to its Name in a new array; an empty collection gives an empty
        // array, while a null Licenses collection makes Select throw.
        LicenseNames = workQueueViewModel.Licenses.Select(s => s.Name).ToArray();
        // Stays null when AccessGroupId has no value; otherwise it pairs the id value with the
        // group name.
        AccessGroup = workQueueViewModel.AccessGroupId.HasValue ? new AccessGroupInfo(
            workQueueViewModel.AccessGroupId.Value, 
                workQueueViewModel.AccessGroupName) : null;
        State = new WorkQueueState(workQueueViewModel);
        CreatedOn = workQueueViewModel.CreatedOn;
        ModifiedOn = workQueueViewModel.ModifiedOn;
    }
    
    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }
    
    [ColumnDefinition(Visible = false)]
    public bool IsDefault { get; set; }
    
    [ColumnDefinition(Frozen = true), ColumnSettings(true, false)]
    public string WorkQueueName { get; set; }
    
    [ColumnDefinition]
    public string WorkQueueDescription { get; set; }

    [ColumnDefinition]
    public WorkQueueType WorkQueueType { get; set; }
    
    [ColumnDefinition(HeaderSort = false)]
    public string[] LicenseNames { get; set; }

    [ColumnDefinition, ColumnSettings(FilterElements.AccessGroup, true, false)]
    public AccessGroupInfo AccessGroup { get; set; }
    
    [ColumnDefinition(HeaderSort = false), ColumnSettings(true, true)]
    public WorkQueueState State { get; set; } = null;

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }
    
    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true), ColumnSettings(true, true)]
    public string ServiceField { get; set; }
}

public sealed class WorkQueueState
{
    public WorkQueueState(){}
    public WorkQueueState(WorkQueueViewModel workQueueViewModel)
    {
        NewElementsCount = workQueueViewModel.NewElementsCount;
        ProcessingElementsCount = workQueueViewModel.ProcessingElementsCount;
    }
    /// <summary>
    /// Both counts default to 0, which is what a state built without a view model reports.
    /// </summary>
    public int NewElementsCount { get; set; } = 0;
    public int ProcessingElementsCount { get; set; } = 0;
}
