/*
 * Table row for a schedule definition, built from a ScheduleTypeViewModel that wraps the
 * definition entity. Id, Name and ScheduleMode come from the wrapped ScheduleType, while
 * ExecutionTime and the two dates come from the view model itself. Name and ExecutionTime are
 * declared neither filterable nor sortable, with HidingDisabled set.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class ScheduleDefinitionListItem
{
    public ScheduleDefinitionListItem()
    {
    }

    public ScheduleDefinitionListItem(
        ScheduleTypeViewModel scheduleTypeViewModel)
    {
        // ScheduleType is read without a null check, so the view model must carry it.
        Id = scheduleTypeViewModel.ScheduleType.Id;
        Name = scheduleTypeViewModel.ScheduleType.Name;
        ScheduleMode = scheduleTypeViewModel.ScheduleType.ScheduleMode;
        // ExecutionTime is already text in the view model and is copied without any formatting.
        ExecutionTime = scheduleTypeViewModel.ExecutionTime;
        CreatedOn = scheduleTypeViewModel.CreatedOn;
        ModifiedOn = scheduleTypeViewModel.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(isFilterable: false, sortable: false, HidingDisabled = true)]
    public string Name { get; set; }
    
    [ColumnDefinition(Width = 200, MinWidth = 200)]
    [ColumnSettings(FilterElements.ScheduleMode)]
    public ScheduleMode ScheduleMode { get; set; }
    
    [ColumnDefinition]
    [ColumnSettings(isFilterable: false, sortable: false, HidingDisabled = true)]
    public string ExecutionTime { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }
    
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }
}
