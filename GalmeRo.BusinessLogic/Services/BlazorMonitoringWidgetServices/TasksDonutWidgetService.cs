/*
 * Builds the four sectors of a tasks donut widget: running, succeeded, failed and other. Each
 * sector counts the status of the latest work item of every non-deleted work definition, where
 * latest means the highest work item Id. The four counts are summed so each localized label can
 * show its count and its share of the total. Each count helper calls GetTasksStatusModel on its
 * own, so one call to GetTasksCurrentStateDataAsync runs that database query four times.
 */
using BlazorWidgetServices_DIS = GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;


using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;

public class TasksDonutWidgetService
    : BlazorWidgetServices_DIS.ITasksDonutWidgetService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    /// <summary>
    /// Set through the property, not the constructor; the null! initializer only silences
    /// nullability checks, so the indexer calls in GetTasksCurrentStateDataAsync throw if this is
    /// not assigned first.
    /// </summary>
    public IStringLocalizer Localizer { get; set; } = null!;

    public TasksDonutWidgetService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<IEnumerable<MonitoringDataItem>> GetTasksCurrentStateDataAsync(CancellationToken cancellationToken)
    {
        // The counts are awaited one after another, so the four queries run in sequence, not
        // concurrently.
        var runningTasksCount = await GetRunningTasksCountAsync(cancellationToken);
        var successTasksCount = await GetSuccessTasksCountAsync(cancellationToken);
        var failedTasksCount = await GetFailedTasksCountAsync(cancellationToken);
        var otherTasksCount = await GetOtherTasksCountAsync(cancellationToken);

        // The total is the denominator of every percentage; for example, counts 2, 5, 1 and 2 give
        // 10, so the running label shows 2 with its share of 10.
        var allTasksCount = runningTasksCount + successTasksCount + failedTasksCount + otherTasksCount;

        // Array order sets the sector order; only the first three sectors get a link filtered by
        // their status, and the other sector has none.
        return new MonitoringDataItem[]
        {
            new MonitoringDataItem
            {
                // The count and the percentage are passed as format arguments {0} and {1} of the
                // localized resource string.
                Label = Localizer[
                    "MonitoringProcessesRunning",
                    runningTasksCount,
                    runningTasksCount.ToPercentOfValue(allTasksCount)],
                Value = runningTasksCount,
                Color = MonitoringSectorColor.Yellow,
                Link = WidgetLinkHelper.CreateTasksDonutWidgetLink(WorkStatus.InProgress),
            },
            new MonitoringDataItem
            {
                Label = Localizer[
                    "MonitoringProcessesSuccess",
                    successTasksCount,
                    successTasksCount.ToPercentOfValue(allTasksCount)],
                Value = successTasksCount,
                Color = MonitoringSectorColor.Green,
                Link = WidgetLinkHelper.CreateTasksDonutWidgetLink(WorkStatus.Succeed),
            },
            new MonitoringDataItem
            {
                Label = Localizer[
                    "MonitoringProcessesFailed",
                    failedTasksCount,
                    failedTasksCount.ToPercentOfValue(allTasksCount)],
                Value = failedTasksCount,
                Color = MonitoringSectorColor.Red,
                Link = WidgetLinkHelper.CreateTasksDonutWidgetLink(WorkStatus.Failed),
            },
            new MonitoringDataItem
            {
                Label = Localizer[
                    "MonitoringProcessesOther",
                    otherTasksCount,
                    otherTasksCount.ToPercentOfValue(allTasksCount)],
                Value = otherTasksCount,
                Color = MonitoringSectorColor.Gray,
            },
        };
    }

    /*===========================================================================================
        PRIVATE
    ===========================================================================================*/

    private sealed record IdStatusModel
    {
        /// <summary>
        /// Filled with the work definition Id (the group key), not the Id of the work item.
        /// </summary>
        public long Id;
        /// <summary>
        /// A null status matches none of the three named statuses, so it is counted in the other
        /// sector.
        /// </summary>
        public WorkStatus? Status;
    }

    private async Task<IEnumerable<IdStatusModel>> GetTasksStatusModel(CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<WorkItem, IdStatusModel>(async db =>
        {
            // Groups work items of non-deleted definitions by definition and keeps the largest
            // work item Id of each group.
            var workDefinitionLastWorkItem = db
                .Where(t => !t.WorkDefinition.IsDeleted)
                .GroupBy(th => th.WorkDefinitionId)
                .Select(g => new { TaskID = g.Key, MaxID = g.Max(th => th.Id) });

            // Joins back on that Id to read the one work item's status; for example, items 7
            // (Failed) and 9 (Succeed) of one definition yield a single row with status Succeed.
            var dataQuery = workDefinitionLastWorkItem
                .Join(
                    db,
                    a => a.MaxID,
                    th2 => th2.Id,
                    (a, th2) => new IdStatusModel()
                    {
                        Id = a.TaskID,
                        Status = (WorkStatus?)th2.WorkStatus,
                    });

            // Both steps stay IQueryable, so the grouping and join are composed into the query
            // that runs here, under SystemMasterUser.Create().
            return await dataQuery
                .ToListAsync(cancellationToken);
        }, null, SystemMasterUser.Create());
    }

    private async Task<int> GetRunningTasksCountAsync(CancellationToken cancellationToken)
    {
        IEnumerable<IdStatusModel> tasks = await GetTasksStatusModel(cancellationToken);

        // Only definitions whose latest work item is InProgress are counted.
        return tasks.Count(t => t.Status == WorkStatus.InProgress);
    }

    private async Task<int> GetFailedTasksCountAsync(CancellationToken cancellationToken)
    {
        IEnumerable<IdStatusModel> tasks = await GetTasksStatusModel(cancellationToken);

        return tasks.Count(t => t.Status == WorkStatus.Failed);
    }

    private async Task<int> GetOtherTasksCountAsync(CancellationToken cancellationToken)
    {
        IEnumerable<IdStatusModel> tasks = await GetTasksStatusModel(cancellationToken);

        // Counts every remaining row, including rows whose status is null.
        return tasks.Count(t =>
            t.Status != WorkStatus.Failed &&
            t.Status != WorkStatus.Succeed &&
            t.Status != WorkStatus.InProgress);
    }

    private async Task<int> GetSuccessTasksCountAsync(CancellationToken cancellationToken)
    {
        IEnumerable<IdStatusModel> tasks = await GetTasksStatusModel(cancellationToken);

        // Only definitions whose latest work item is Succeed are counted.
        return tasks.Count(t => t.Status == WorkStatus.Succeed);
    }
}
