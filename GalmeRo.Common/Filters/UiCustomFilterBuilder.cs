/*
 * Fluent builder that collects CustomFilterItem entries for UI lists. Each Add method appends one
 * item and returns the same builder for chaining. Build returns the internal list itself, not a
 * copy, so later Add calls still change it. Date filters shift the period start by the client
 * offset in hours and format it to minute precision.
 */
using System;
using System.Collections.Generic;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.BlazorComponents;


namespace GalmeRo.Common.Filters;

public class UiCustomFilterBuilder
{
    private readonly List<CustomFilterItem> _filtersList = new();


    public UiCustomFilterBuilder AddTaskStartModeFilter(StartType startType)
    {
        _filtersList.Add(new CustomFilterItem
        {
            FieldId = FilterElements.StartType.ToString(),
            FilterElement = FilterElements.StartType,
            ConditionOperator = FilterConditions.Equals,
            ValueType = FilterValueTypes.Select,
            Value = startType.ToString(),
        });

        return this;
    }


    public UiCustomFilterBuilder AddTaskEndTimeModeFilter(DatePeriod period, int clientTimeZoneOffset)
    {
        // A start of 08:00 with offset 2 is stored as 10:00 in yyyy-MM-ddTHH:mm form; with
        // GreaterThan, items ending after that time match.
        _filtersList.Add(new CustomFilterItem
        {
            FieldId = FilterElements.EndTime.ToString(),
            FilterElement = FilterElements.EndTime,
            ConditionOperator = FilterConditions.GreaterThan,
            ValueType = FilterValueTypes.DateTime,
            Value = period.StartDate.AddHours(clientTimeZoneOffset).ToString("yyyy-MM-ddTHH:mm"),
        });

        return this;
    }


    public UiCustomFilterBuilder AddTaskQueuItemEntryTimeFilter(DatePeriod period, int clientTimeZoneOffset)
    {
        // Uses a dotted FieldId and sets no FilterElement, unlike the task filters keyed by
        // element name; the time shift works as in AddTaskEndTimeModeFilter.
        _filtersList.Add(new CustomFilterItem
        {
            FieldId = "TaskQueueItem.EntryTime",
            ConditionOperator = FilterConditions.GreaterThan,
            ValueType = FilterValueTypes.DateTime,
            Value = period.StartDate.AddHours(clientTimeZoneOffset).ToString("yyyy-MM-ddTHH:mm"),
        });

        return this;
    }


    public UiCustomFilterBuilder AddTaskQueueItemsStatusFilter(TaskQueueItemStatus status)
    {
        // No ConditionOperator is set here, so it stays null, unlike the other Add methods.
        _filtersList.Add(new CustomFilterItem
        {
            FieldId = "TaskQueueItem.Status",
            ValueType = FilterValueTypes.Select,
            FilterElement = FilterElements.TaskQueueItemStatus,
            Value = status.ToString(),
        });

        return this;
    }


    public UiCustomFilterBuilder AddTaskFilter(long taskId)
    {
        // The long id is stored as its decimal string, e.g. 42 becomes "42".
        _filtersList.Add(new CustomFilterItem
        {
            FieldId = FilterElements.Task.ToString(),
            FilterElement = FilterElements.Task,
            ConditionOperator = FilterConditions.Equals,
            ValueType = FilterValueTypes.Select,
            Value = taskId.ToString(),
        });

        return this;
    }


    public List<CustomFilterItem> Build() => _filtersList;
}
