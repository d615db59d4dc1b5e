/*
 * Builds the queue item status chart for a monitoring widget and the list of queues to choose
 * from. GetQueuesStatDataAsync awaits five private counts in sequence and sums them into one
 * total. It wraps each count in a localized, colored item whose label carries the count and its
 * share of that total. Every item except the last gets a drill-down link built from the queue id,
 * a status and the period, and a negative queue id widens each count to all queues.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.BlazorModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;

public class DataWidgetService : IDataWidgetService
{
    private readonly IMasterUser _masterUser;
    private readonly IMasterDatabaseFactory _databaseFactory;

    /// <summary>
    /// Dereferenced for every label in GetQueuesStatDataAsync, so it must be assigned before that
    /// method runs.
    /// </summary>
    public IStringLocalizer Localizer { get; set; }

    public DataWidgetService(
        IMasterDatabaseFactory databaseFactory
        , IMasterUser masterUser)
    {
        _databaseFactory = databaseFactory;
        _masterUser = masterUser;
    }

    /// <summary>
    /// New and processing items are counted whatever their age, while success, failed and other
    /// items count only when they finished on or after period.StartDate; the whole period still
    /// goes to every link.
    /// </summary>
    public async Task<IEnumerable<MonitoringDataItem>> GetQueuesStatDataAsync(DatePeriod period, long queueId, CancellationToken cancellationToken)
    {
        // Each count is a separate query awaited in turn, so an item changing status between calls
        // can be counted twice or not at all.
        int newQueueItems = await GetNewQueueItemsCountAsync(queueId, cancellationToken);
        int processingQueueItems = await GetProcessingQueueItemsCountAsync(queueId, cancellationToken);
        int successQueueItems = await GetSuccessQueueItemsCountAsync(queueId, period, cancellationToken);
        int failedQueueItems = await GetFailedQueueItemsCountAsync(queueId, period, cancellationToken);
        int otherQueueItems = await GetOtherQueueItemsCountAsync(queueId, period, cancellationToken);

        // Worked case: 3 new, 1 processing, 4 success, 2 failed and 0 other give a total of 10,
        // and each label gets its own count with 10 as the denominator.
        int total = newQueueItems + processingQueueItems + successQueueItems + failedQueueItems + otherQueueItems;

        var monitoringData = new[]
        {
            new MonitoringDataItem
            {
                // Items are ordered new, processing, success, failed, other; the success item
                // links with QueueItemStatus.Processed, and the other item, which merges TimedOut
                // and Retried, has no link.
                Label = Localizer["MonitoringQueueItemsNew", newQueueItems, newQueueItems.ToPercentOfValue(total)],
                Value = newQueueItems,
                Color = MonitoringSectorColor.Blue,
                Link = WidgetLinkHelper.CreateDataWidgetLink(queueId, QueueItemStatus.New, period)
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsProcessing", processingQueueItems, processingQueueItems.ToPercentOfValue(total)],
                Value = processingQueueItems,
                Color = MonitoringSectorColor.Yellow,
                Link = WidgetLinkHelper.CreateDataWidgetLink(queueId, QueueItemStatus.Processing, period)
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsSuccess", successQueueItems, successQueueItems.ToPercentOfValue(total)],
                Value = successQueueItems,
                Color = MonitoringSectorColor.Green,
                Link = WidgetLinkHelper.CreateDataWidgetLink(queueId, QueueItemStatus.Processed, period)
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsFailed", failedQueueItems, failedQueueItems.ToPercentOfValue(total)],
                Value = failedQueueItems,
                Color = MonitoringSectorColor.Red,
                Link = WidgetLinkHelper.CreateDataWidgetLink(queueId, QueueItemStatus.Failed, period)
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsOther", otherQueueItems, otherQueueItems.ToPercentOfValue(total)],
                Value = otherQueueItems,
                Color = MonitoringSectorColor.Gray
            },
        };

        return monitoringData;
    }

    /// <summary>
    /// Loads every data queue as an id and name pair under the system master user and wraps the
    /// pairs in a ParameterList for the queue selector.
    /// </summary>
    public async Task<ParameterList> GetQueuesListAsync(CancellationToken cancellationToken)
    {
        var queues = await _databaseFactory.QueryAsync<DataQueue, ComboBoxItem>(async db =>
        {
            return await db.Select(q => new ComboBoxItem(q.Id, q.Name)).ToListAsync(cancellationToken);
        }, null, SystemMasterUser.Create());

        return new ParameterList(queues);
    }

    private async Task<int> GetOtherQueueItemsCountAsync(long queueId, DatePeriod period, CancellationToken cancellationToken)
    {
        // Other covers TimedOut and Retried items with an end time on or after the period start;
        // queueId -1 matches every queue, while 5 matches only DataQueueId 5.
        return await _databaseFactory.CountAsync<DataQueueItem>(qi => qi.ProcessEndTime != null && qi.ProcessEndTime >= period.StartDate
        && (qi.Status == QueueItemStatus.TimedOut || qi.Status == QueueItemStatus.Retried) && (queueId < 0 || qi.DataQueueId == queueId), SystemMasterUser.Create(), cancellationToken);
    }

    private async Task<int> GetFailedQueueItemsCountAsync(long queueId, DatePeriod period, CancellationToken cancellationToken)
    {
        // Same end-time and queue filter as the other count, narrowed to Failed.
        return await _databaseFactory.CountAsync<DataQueueItem>(qi => qi.ProcessEndTime != null && qi.ProcessEndTime >= period.StartDate
        && qi.Status == QueueItemStatus.Failed && (queueId < 0 || qi.DataQueueId == queueId), SystemMasterUser.Create(), cancellationToken);
    }

    private async Task<int> GetSuccessQueueItemsCountAsync(long queueId, DatePeriod period, CancellationToken cancellationToken)
    {
        // Success means status Processed under the same end-time and queue filter.
        return await _databaseFactory.CountAsync<DataQueueItem>(qi => qi.ProcessEndTime != null && qi.ProcessEndTime >= period.StartDate
        && qi.Status == QueueItemStatus.Processed && (queueId < 0 || qi.DataQueueId == queueId), SystemMasterUser.Create(), cancellationToken);
    }

    private async Task<int> GetNewQueueItemsCountAsync(long queueId, CancellationToken cancellationToken)
    {
        // No time filter here: every New item in the selected queue, or in all queues for a
        // negative id, is counted however old it is.
        return await _databaseFactory.CountAsync<DataQueueItem>(qi => qi.Status == QueueItemStatus.New && (queueId < 0 || qi.DataQueueId == queueId), SystemMasterUser.Create(), cancellationToken);
    }

    private async Task<int> GetProcessingQueueItemsCountAsync(long queueId, CancellationToken cancellationToken)
    {
        // Likewise untimed: items currently in Processing, whatever their start.
        return await _databaseFactory.CountAsync<DataQueueItem>(qi => qi.Status == QueueItemStatus.Processing && (queueId < 0 || qi.DataQueueId == queueId), SystemMasterUser.Create(), cancellationToken);
    }
}
