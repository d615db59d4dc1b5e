/*
 * Builds data for a monitoring widget that splits work items into new, in progress, succeeded,
 * failed and other, for one work queue or for all queues when the id is -1. Each count is a
 * separate query through the database factory, run as the system user. New and in-progress counts
 * cover every item in those states. The other three counts only include items created at or after
 * the period's start. The results become sectors with a localized label, a colour and an optional
 * drill-down link. The link carries the client time-zone offset, which is read once when the
 * service is constructed. The service also lists all work queues for a selector.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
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
using GalmeRo.Common.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Services.Extensions;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;

public class WorkQueuesStripeWidgetService : IWorkQueuesStripeWidgetService
{
    /// <summary>
    /// Gives each query its own call into the database.
    /// </summary>
    private readonly IMasterDatabaseFactory _databaseFactory;

    /// <summary>
    /// Has no value of its own and must be assigned before GetWorkQueuesStatDataAsync is called,
    /// because every sector label is built through it.
    /// </summary>
    public IStringLocalizer Localizer { get; set; } = default!;

    private readonly int clientTimeZoneOffset;


    public WorkQueuesStripeWidgetService(IMasterDatabaseFactory databaseFactory, IHttpContextAccessor httpContextAccessor)
    {
        _databaseFactory = databaseFactory;
        // Falls back to 0 when the request settings are missing or carry no offset.
        clientTimeZoneOffset = httpContextAccessor.HttpContext.GetRequestSettings()?.ClientTimeZoneOffset ?? 0;
    }

    /// <summary>
    /// Runs the five counts one after another and returns five sectors in a fixed order: new,
    /// processing, success, failed, other. Only the first four get a link, and only when
    /// showLinkInLegend is true.
    /// </summary>
    public async Task<IEnumerable<MonitoringDataItem>> GetWorkQueuesStatDataAsync(DatePeriod period, long workQueueId, bool showLinkInLegend, CancellationToken cancellationToken)
    {
        var failedWorkQueueItems = await GetFailedWorkQueueItemsCountAsync(period, workQueueId, cancellationToken);
        var successWorkQueueItems = await GetSuccessWorkQueueItemsCountAsync(period, workQueueId, cancellationToken);
        var newWorkQueueItems = await GetNewWorkQueueItemsCountAsync(workQueueId, cancellationToken);
        var processingWorkQueueItems = await GetProcessingWorkQueueItemsCountAsync(workQueueId, cancellationToken);

        var otherWorkQueuesItemsCount = await GetOtherWorkQueuesItemsCountAsync(period, workQueueId, cancellationToken);

        // Denominator for every percentage. For example, new 2, processing 3, success 10, failed 5
        // and other 0 give 20, so the success label receives 10 and the result of
        // 10.ToPercentOfValue(20).
        var countAll = newWorkQueueItems + processingWorkQueueItems +
                       successWorkQueueItems + failedWorkQueueItems + otherWorkQueuesItemsCount;

        return
        [
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsNew", newWorkQueueItems, newWorkQueueItems.ToPercentOfValue(countAll)],
                Value = newWorkQueueItems,
                Color = MonitoringSectorColor.Blue,
                Link = showLinkInLegend ? WidgetLinkHelper.CreateTaskQueuesStripeWidgetLink(workQueueId, TaskQueueItemStatus.New, period, clientTimeZoneOffset) : null,
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsProcessing", processingWorkQueueItems, processingWorkQueueItems.ToPercentOfValue(countAll)],
                Value = processingWorkQueueItems,
                Color = MonitoringSectorColor.Yellow,
                Link = showLinkInLegend ? WidgetLinkHelper.CreateTaskQueuesStripeWidgetLink(workQueueId, TaskQueueItemStatus.Processing, period, clientTimeZoneOffset) : null,
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsSuccess", successWorkQueueItems, successWorkQueueItems.ToPercentOfValue(countAll)],
                Value = successWorkQueueItems,
                Color = MonitoringSectorColor.Green,
                Link = showLinkInLegend ? WidgetLinkHelper.CreateTaskQueuesStripeWidgetLink(workQueueId, TaskQueueItemStatus.Succeed, period, clientTimeZoneOffset) : null,
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsFailed", failedWorkQueueItems, failedWorkQueueItems.ToPercentOfValue(countAll)],
                Value = failedWorkQueueItems,
                Color = MonitoringSectorColor.Red,
                Link = showLinkInLegend ? WidgetLinkHelper.CreateTaskQueuesStripeWidgetLink(workQueueId, TaskQueueItemStatus.Failed, period, clientTimeZoneOffset) : null,
            },
            new MonitoringDataItem
            {
                Label = Localizer["MonitoringQueueItemsOther", otherWorkQueuesItemsCount, otherWorkQueuesItemsCount.ToPercentOfValue(countAll)],
                Value = otherWorkQueuesItemsCount,
                Color = MonitoringSectorColor.Gray,
            }
        ];
    }

    /// <summary>
    /// Projects every work queue, with no filter, into a ComboBoxItem of id and name, then wraps
    /// the list in a ParameterList.
    /// </summary>
    public async Task<ParameterList> GetWorkQueueListAsync(CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<WorkQueue, ParameterList>(async workQueues =>
        {
            var parameterList = await workQueues.Select(q => new ComboBoxItem(q.Id, q.Name))
                .ToListAsync(cancellationToken);

            return new ParameterList(parameterList);
        }, null, SystemMasterUser.Create());
    }

    /// <summary>
    /// Counts items created since the period start whose status is none of the four shown in their
    /// own sectors. This keeps any item from being counted twice within that period.
    /// </summary>
    private async Task<int> GetOtherWorkQueuesItemsCountAsync(DatePeriod period, long workQueueId, CancellationToken cancellationToken)
    {
        // Must list the same statuses the other four counts use. A status removed here would be
        // counted both in its own sector and under other.
        var detailedStatuses = new[] { WorkStatus.New, WorkStatus.InProgress, WorkStatus.Succeed, WorkStatus.Failed };

        return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
        {
            // -1 selects every queue. Any other id filters by WorkQueueId; an id that matches no
            // queue simply counts 0.
            if (workQueueId == -1)
            {
                return await workItems.CountAsync(qi => qi.CreationTime >= period.StartDate && !detailedStatuses.Contains(qi.WorkStatus), cancellationToken);
            }

            return await workItems.CountAsync(qi => qi.WorkQueueId == workQueueId && qi.CreationTime >= period.StartDate && !detailedStatuses.Contains(qi.WorkStatus), cancellationToken);
        }, null, SystemMasterUser.Create());
    }

    /// <summary>
    /// Counts failed items created at or after period.StartDate. The period's end date plays no
    /// part in this filter.
    /// </summary>
    private async Task<int> GetFailedWorkQueueItemsCountAsync(DatePeriod period, long workQueueId, CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
        {
            if (workQueueId == -1)
            {
                return await workItems.CountAsync(qi => qi.CreationTime >= period.StartDate && qi.WorkStatus == WorkStatus.Failed, cancellationToken);
            }

            return await workItems.CountAsync(qi => qi.WorkQueueId == workQueueId && qi.CreationTime >= period.StartDate && qi.WorkStatus == WorkStatus.Failed, cancellationToken);
        }, null, SystemMasterUser.Create());
    }

    /// <summary>
    /// Same filter as the failed count, applied to succeeded items.
    /// </summary>
    private async Task<int> GetSuccessWorkQueueItemsCountAsync(DatePeriod period, long workQueueId, CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
        {
            if (workQueueId == -1)
            {
                return await workItems.CountAsync(qi => qi.CreationTime >= period.StartDate && qi.WorkStatus == WorkStatus.Succeed, cancellationToken);
            }

            return await workItems.CountAsync(qi => qi.WorkQueueId == workQueueId && qi.CreationTime >= period.StartDate && qi.WorkStatus == WorkStatus.Succeed, cancellationToken);
        }, null, SystemMasterUser.Create());
    }

    /// <summary>
    /// Takes no period, so this is the number of items that are New right now, whatever their
    /// creation time.
    /// </summary>
    private async Task<int> GetNewWorkQueueItemsCountAsync(long workQueueId, CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
        {
            if (workQueueId == -1)
            {
                return await workItems.CountAsync(qi => qi.WorkStatus == WorkStatus.New, cancellationToken);
            }

            return await workItems.CountAsync(qi => qi.WorkQueueId == workQueueId && qi.WorkStatus == WorkStatus.New, cancellationToken);
        }, null, SystemMasterUser.Create());
    }

    /// <summary>
    /// Like the new count, this takes no period and counts items currently in progress, whatever
    /// their creation time.
    /// </summary>
    private async Task<int> GetProcessingWorkQueueItemsCountAsync(long workQueueId, CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
        {
            if (workQueueId == -1)
            {
                return await workItems.CountAsync(qi => qi.WorkStatus == WorkStatus.InProgress, cancellationToken);
            }

            return await workItems.CountAsync(qi => qi.WorkQueueId == workQueueId && qi.WorkStatus == WorkStatus.InProgress, cancellationToken);
        }, null, SystemMasterUser.Create());
    }
}
