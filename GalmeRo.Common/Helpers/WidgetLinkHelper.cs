using System;
using System.Web;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Helpers;

/// <summary>
/// Хелпер для работы с ссылками виджетов
/// </summary>
public static class WidgetLinkHelper
{
    /// <summary>
    ///<para>Создание ссылки на исходный список событий другой очереди через виджет</para> 
    ///Пример:
    /// <code>
    /// 
    /// WidgetLinkHelper.CreateDataWidgetLink
    /// (obj.SourceQueueId, 
    /// QueueItemStatus.Postponed, 
    /// _period);
    /// 
    /// returns: 
    /// /queueitems/index/26214400000000001001?filters=ewogICJDb2x1bW4iOiByZXN1bHQsCiAgIlN0YXR1cyI6IHsKICAgICJuYW1lIjogW10sCiAgICAib3BlcmF0b3IiOiAiZXF1YWwiLAogICAgInZhbHVlIjogNSwKICAgICJpc0xvY2siOiB0cnVlCiAgfSwKICAiTGFzdFVwZGF0ZVRpbWUiOiB7CiAgICAiUGVyaW9kVHlwZSI6ICJDdXJyZW50TW9udGgiLAogICAgIkJvdW5kYXJpZXMiOiAyCiAgfQp9
    /// </code>
    /// </summary>
    /// <param name="queueId">Id очереди</param>
    /// <param name="status">Тип статуса</param>
    /// <param name="period">Период</param>
    /// <returns></returns>
    public static string CreateDataWidgetLink(long queueId, QueueItemStatus status, DatePeriod period)
    {
        // -1 means no queue. No link is built, and callers get null.
        if (queueId == -1)
        {
            return null;
        }

        string filtersSerializeStr = SerializeHelper.SerializeForUiFilters(
            new UiFastFilterBuilder()
                .AddQueueItemsStatusFilter(status)
                .AddPeriodFilter(period.ToFilterPeriod())
                .Build()
        );

        // Fast filters go in the filters parameter. The task queue and finished task links use
        // customfilters instead.
        return $"/queueitems/index/{queueId}?filters={filtersSerializeStr}";
    }

    /// <summary>
    /// Создание ссылки для виджета <see cref="Blazor.Components.DonutWidget"/>
    /// </summary>
    /// <param name="workStatus"></param>
    /// <returns></returns>
    public static string CreateTasksDonutWidgetLink(WorkStatus workStatus)
    {
        string filtersSerializeStr = SerializeHelper.SerializeForUiFilters(
            new UiFastFilterBuilder()
                .AddTaskStatusFilter(workStatus)
                .Build());

        return $"/WorkDefinitions?filters={filtersSerializeStr}";
    }

    /// <summary>
    /// Создание ссылки для виджета <see cref="Blazor.Components.DonutWidget"/>
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public static string CreateProcessesDonutWidgetLink(ProcessStatus status)
    {
        string filtersSerializeStr = SerializeHelper.SerializeForUiFilters(
        new UiFastFilterBuilder()
            .AddProcessStatusFilter(status)
            .Build());

        return $"/WorkflowSchemas?filters={filtersSerializeStr}";
    }

    /// <summary>
    /// Создание ссылки для события очереди задач на указанный период времени
    /// </summary>
    /// <param name="taskQueueId">Id очереди</param>
    /// <param name="status">Тип статуса</param>
    /// <param name="period">Период</param>
    /// <returns></returns>
    public static string CreateTaskQueuesStripeWidgetLink(long taskQueueId, TaskQueueItemStatus status, DatePeriod period, int clientTimeZoneOffset)
    {
        // Same rule as for data queues: -1 means no link, and null is returned.
        if (taskQueueId == -1)
        {
            return null;
        }

        string filtersSerializeStr = SerializeHelper.SerializeForUiFilters(
            new UiCustomFilterBuilder()
                .AddTaskQueuItemEntryTimeFilter(period, clientTimeZoneOffset)
                .AddTaskQueueItemsStatusFilter(status)
                .Build()
        );

        return $"/TaskQueueItems/Index/{taskQueueId}?customfilters={filtersSerializeStr}";
    }

    /// <summary>
    /// Создание ссылки для виджета завершенных задач
    /// </summary>
    /// <param name="taskId">Id задачи</param>
    /// <param name="startType">Тип запуска</param>
    /// <param name="period">Период</param>
    /// <returns></returns>
    public static string CreateFinishedTasksStripeWidgetLink(long taskId, StartType startType, DatePeriod period, int clientTimeZoneOffset)
    {
        // The client time zone offset is passed only to the time filter.
        var filterBuilder = new UiCustomFilterBuilder()
            .AddTaskStartModeFilter(startType)
            .AddTaskEndTimeModeFilter(period, clientTimeZoneOffset);

        // Any negative task id leaves out the task filter, so the link covers all tasks instead of
        // returning null as the queue links do.
        if (taskId > -1)
        {
            filterBuilder.AddTaskFilter(taskId);
        }

        string filtersSerializeStr = SerializeHelper.SerializeForUiFilters(
            filterBuilder.Build()
        );

        return $"/WorkItems?customfilters={filtersSerializeStr}";
    }
}
