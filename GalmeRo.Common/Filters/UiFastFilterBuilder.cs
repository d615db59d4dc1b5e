/*
 * Fluent builder for FastFilterItem lists: each Add method appends one item pairing a filter
 * element with an enum member name or an id as a string, then returns the builder for chaining.
 * Build hands back the live internal list, so later Add calls still change it.
 */
using System.Collections.Generic;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters;

public class UiFastFilterBuilder
{
    private readonly List<FastFilterItem> _filtersList = new();

    #region Robot Activity

    public UiFastFilterBuilder AddQueueItemsStatusFilter(QueueItemStatus status)
    {
        // Enum ToString yields the member name, which becomes the filter value.
        _filtersList.Add(new FastFilterItem(FilterElements.QueueItemStatus, status.ToString()));

        return this;
    }


    public UiFastFilterBuilder AddPeriodFilter(Period period)
    {
        _filtersList.Add(new FastFilterItem(FilterElements.Period, period.ToString()));

        return this;
    }

    #endregion

    #region Start Task

    /// <summary>
    /// Filed under FilterElements.WorkStatus, though the method name says task status.
    /// </summary>
    public UiFastFilterBuilder AddTaskStatusFilter(WorkStatus workStatus)
    {
        _filtersList.Add(new FastFilterItem(FilterElements.WorkStatus, workStatus.ToString()));

        return this;
    }


    public UiFastFilterBuilder AddProcessStatusFilter(ProcessStatus status)
    {
        _filtersList.Add(new FastFilterItem(FilterElements.ProcessStatus, status.ToString()));

        return this;
    }

    #endregion

    public UiFastFilterBuilder AddTaskQueueItemsStatusFilter(TaskQueueItemStatus status)
    {
        _filtersList.Add(new FastFilterItem(FilterElements.TaskQueueItemStatus, status.ToString()));

        return this;
    }


    /// <summary>
    /// Takes an int id, while UiCustomFilterBuilder.AddTaskFilter takes a long.
    /// </summary>
    public UiFastFilterBuilder AddTaskFilter(int taskId)
    {
        _filtersList.Add(new FastFilterItem(FilterElements.Task, taskId.ToString()));

        return this;
    }

    public List<FastFilterItem> Build() => _filtersList;
}
