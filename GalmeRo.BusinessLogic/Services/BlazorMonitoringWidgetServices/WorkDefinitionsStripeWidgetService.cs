/*
 * Builds the data for a monitoring stripe widget that splits work items in the default work queue
 * into five status groups, and supplies the list of work definitions the widget can be filtered
 * by. GetWorkDefinitionsStatDataAsync awaits five private count queries one after another, adds
 * them up and turns each count into a coloured, localized item showing the count and its share of
 * the total. The failed, success and other counts only include items created on or after the
 * period start, while the new and in-progress counts include every matching item whatever its
 * date. Every query runs through the injected master database factory with a system master user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.BlazorModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices
{
    public class WorkDefinitionsStripeWidgetService : IWorkDefinitionsStripeWidgetService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        /// <summary>
        /// Set from outside rather than through the constructor, so it must be assigned before
        /// GetWorkDefinitionsStatDataAsync builds its labels.
        /// </summary>
        public IStringLocalizer Localizer { get; set; }

        public WorkDefinitionsStripeWidgetService(IMasterDatabaseFactory databaseFactory)
        {
            _databaseFactory = databaseFactory;
        }

        /// <summary>
        /// taskId is passed as the work definition filter to every count query, and -1 counts items
        /// of all definitions. The result holds five items in the fixed order new, processing,
        /// success, failed, other.
        /// </summary>
        public async Task<IEnumerable<MonitoringDataItem>> GetWorkDefinitionsStatDataAsync(DatePeriod period, long taskId, CancellationToken cancellationToken)
        {
            // The five queries are awaited one at a time, so each database round trip finishes
            // before the next one starts.
            var failedWorkItems = await GetFailedTasksStatItemsCountAsync(period, taskId, cancellationToken);
            var successWorkItems = await GetSuccessTasksStatItemsCountAsync(period, taskId, cancellationToken);
            // The new and processing counts take no period because they describe what is waiting
            // or running now, not what was created in the window.
            var newWorkItems = await GetNewTasksStatItemsCountAsync(taskId, cancellationToken);
            var processingWorkItems = await GetProcessingTasksStatItemsCountAsync(taskId, cancellationToken);
            var otherWorkItems = await GetOtherTasksStatItemsCountAsync(period, taskId, cancellationToken);

            // The total is the denominator for every percentage. For example, counts of 2, 3, 10,
            // 4 and 1 give 20, so the new label receives 2 and the share of 2 in 20 as computed by
            // ToPercentOfValue.
            var allWorkItems = newWorkItems + processingWorkItems + successWorkItems + failedWorkItems + otherWorkItems;
            return new[]
            {
                new MonitoringDataItem
                {
                    // Each resource string is formatted with two arguments, the count and its
                    // percentage of the total.
                    Label = Localizer["MonitoringQueueItemsNew", newWorkItems, newWorkItems.ToPercentOfValue(allWorkItems)], 
                    Value = newWorkItems, 
                    Color = MonitoringSectorColor.Blue
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringQueueItemsProcessing", processingWorkItems, processingWorkItems.ToPercentOfValue(allWorkItems)],
                    Value = processingWorkItems,
                    Color = MonitoringSectorColor.Yellow
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringQueueItemsSuccess", successWorkItems, successWorkItems.ToPercentOfValue(allWorkItems)], 
                    Value = successWorkItems, 
                    Color = MonitoringSectorColor.Green
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringQueueItemsFailed", failedWorkItems, failedWorkItems.ToPercentOfValue(allWorkItems)], 
                    Value = failedWorkItems, 
                    Color = MonitoringSectorColor.Red
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringQueueItemsOther", otherWorkItems, otherWorkItems.ToPercentOfValue(allWorkItems)], 
                    Value = otherWorkItems, 
                    Color = MonitoringSectorColor.Gray
                }
            };
        }

        public async Task<ParameterList> GetWorkDefinitionListAsync(CancellationToken cancellationToken)
        {
            // Soft-deleted definitions are left out, and each remaining one is reduced to its Id
            // and Name for a combo box entry.
            var definitions = await _databaseFactory.QueryAsync<WorkDefinition, ComboBoxItem>(
                    async workDefinitions =>
                        await workDefinitions.Where(t => !t.IsDeleted)
                            .Select(q => new ComboBoxItem(q.Id, q.Name))
                            .ToListAsync(cancellationToken),
                    customUser: SystemMasterUser.Create())
                ;

            // Wraps the combo box entries as the parameter list the widget offers for filtering.
            return new ParameterList(definitions);
        }

        /// <summary>
        /// Counts items whose status is in detailedStatuses; new and in-progress items have counts of
        /// their own.
        /// </summary>
        private async Task<int> GetOtherTasksStatItemsCountAsync(DatePeriod period, long workDefinitionId, CancellationToken cancellationToken)
        {
            // None of these statuses is New, InProgress, Succeed or Failed, so this group does not
            // overlap the four groups counted separately.
            WorkStatus[] detailedStatuses =
            [
                WorkStatus.Undefined,
                WorkStatus.Stopped,
                WorkStatus.Canceled,
                WorkStatus.Disconnected,
                WorkStatus.NoVacantLicense,
                WorkStatus.TimedOut,
                WorkStatus.InTimedOut
            ];
            // EF Core translates Contains on the local array into a set membership test in the
            // query. As with the failed and success counts, only items created since the period
            // start are counted.
            var itemsCount = await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
                await workItems.CountAsync(th => th.WorkQueueId == WorkQueues.DefaultWorkQueueId && th.CreationTime >= period.StartDate && detailedStatuses.Contains(th.WorkStatus) && (workDefinitionId == -1 || th.WorkDefinitionId == workDefinitionId), cancellationToken), customUser: SystemMasterUser.Create());

            return itemsCount;
        }

        /// <summary>
        /// Counts failed items in the default queue that were created on or after the period start.
        /// </summary>
        private async Task<int> GetFailedTasksStatItemsCountAsync(DatePeriod period, long workDefinitionId, CancellationToken cancellationToken)
        {

            var itemsCount = await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
            {

                // A workDefinitionId of -1 means no definition filter, so the else branch runs the
                // same count without the definition test.
                if (workDefinitionId != -1)
                {
                    return await workItems.CountAsync(th =>
                    th.WorkDefinitionId == workDefinitionId &&
                    th.WorkQueueId == WorkQueues.DefaultWorkQueueId &&
                    th.CreationTime >= period.StartDate &&
                    th.WorkStatus == WorkStatus.Failed, cancellationToken);
                }
                else
                {
                    return await workItems.CountAsync(th =>
                        th.CreationTime >= period.StartDate &&
                    th.WorkQueueId == WorkQueues.DefaultWorkQueueId &&
                    th.WorkStatus == WorkStatus.Failed, cancellationToken);

                }
            }, customUser: SystemMasterUser.Create());
            return itemsCount;
        }


        private async Task<int> GetSuccessTasksStatItemsCountAsync(DatePeriod period, long workDefinitionId, CancellationToken cancellationToken)
        {
            // Any negative workDefinitionId removes the definition test, so one expression serves
            // both the filtered and the unfiltered case.
            var itemsCount = await _databaseFactory.CountAsync<WorkItem>(th =>
                (workDefinitionId < 0 || th.WorkDefinitionId == workDefinitionId) &&
                th.CreationTime >= period.StartDate &&
                th.WorkQueueId == WorkQueues.DefaultWorkQueueId &&
                th.WorkStatus == WorkStatus.Succeed, SystemMasterUser.Create(), cancellationToken);
            return itemsCount;
        }

        private async Task<int> GetNewTasksStatItemsCountAsync(long workDefinitionId, CancellationToken cancellationToken)
        {
            // There is no date bound here, so items created before the period that are still New
            // are counted too.
            var itemsCount = await _databaseFactory.CountAsync<WorkItem>(th =>
                (workDefinitionId < 0 || th.WorkDefinitionId == workDefinitionId) &&
                th.WorkQueueId == WorkQueues.DefaultWorkQueueId &&
                th.WorkStatus == WorkStatus.New, SystemMasterUser.Create(), cancellationToken);
            return itemsCount;
        }


        private async Task<int> GetProcessingTasksStatItemsCountAsync(long workDefinitionId, CancellationToken cancellationToken)
        {
            var itemsCount = await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
            {

                // A workDefinitionId of -1 counts InProgress items of every definition. Neither
                // branch has a date bound, so this reflects everything currently in progress.
                if (workDefinitionId != -1)
                {
                    return await workItems.CountAsync(th =>
                    th.WorkDefinitionId == workDefinitionId &&
                    th.WorkQueueId == WorkQueues.DefaultWorkQueueId &&
                    th.WorkStatus == WorkStatus.InProgress, cancellationToken);
                }
                else
                {
                    return await workItems.CountAsync(th =>
                    th.WorkQueueId == WorkQueues.DefaultWorkQueueId &&
                    th.WorkStatus == WorkStatus.InProgress, cancellationToken);

                }
            }, customUser: SystemMasterUser.Create());
            return itemsCount;
        }
    }
}
