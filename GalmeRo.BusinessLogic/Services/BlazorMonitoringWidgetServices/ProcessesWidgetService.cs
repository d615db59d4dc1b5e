/*
 * Turns the last status of each non-deleted workflow schema into four donut-chart items: running,
 * succeeded, failed and everything else. GetProcessesCurrentStateDataAsync awaits four counting
 * helpers in turn. Each helper calls GetProcessStatusModel, which loads the id and last status of
 * all non-deleted schemas as the system master user, and then counts the matching rows in memory.
 * So each call reads the table four times, and the four counts come from separate reads. Localizer
 * must be assigned before the public method runs.
 */
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.Models;
using System.Diagnostics.CodeAnalysis;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Core.Data;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;

public class ProcessesWidgetService : IProcessesWidgetService
{
    /// <summary>
    /// Initialized to null!, so it stays null until a caller sets it, and
    /// GetProcessesCurrentStateDataAsync dereferences it for every label.
    /// </summary>
    public IStringLocalizer Localizer { get; set; } = null!;

    private readonly IMasterDatabaseFactory _databaseFactory;

    public ProcessesWidgetService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }
    
    /// <summary>
    /// The four counts are awaited one after another, so each database read finishes before the
    /// next starts.
    /// </summary>
    public async Task<IEnumerable<MonitoringDataItem>> GetProcessesCurrentStateDataAsync(CancellationToken cancellationToken)
    {
        var runningProcessesCount = await GetRunningProcessesCountAsync(cancellationToken);
        var successProcessesCount = await GetSuccessProcessesCountAsync(cancellationToken);
        var failedProcessesCount = await GetFailedProcessesCountAsync(cancellationToken);
        var otherProcessesCount = await GetOtherProcessesCountAsync(cancellationToken);
        // This sum is the denominator for every label's percentage. Each count comes from its own
        // read, so the sum equals the schema total only if no rows change between reads. For
        // counts 3, 5, 1 and 1 the sum is 10.
        var processesCountsSum = runningProcessesCount + successProcessesCount + failedProcessesCount + otherProcessesCount;

        return [
            new MonitoringDataItem()
            {
                // Each label passes the count and its share of the sum as format arguments to the
                // localized string. Only the first three items carry a link, filtered by the
                // matching ProcessStatus; the "other" item has none.
                Label = Localizer["MonitoringProcessesRunning", runningProcessesCount,
                    runningProcessesCount.ToPercentOfValue(processesCountsSum)],
                Value = runningProcessesCount,
                Color = MonitoringSectorColor.Yellow,
                Link = WidgetLinkHelper.CreateProcessesDonutWidgetLink(ProcessStatus.InProgress)
            },
            new MonitoringDataItem()
            {
                Label = Localizer["MonitoringProcessesSuccess", successProcessesCount,
                    successProcessesCount.ToPercentOfValue(processesCountsSum)],
                Value = successProcessesCount,
                Color = MonitoringSectorColor.Green,
                Link = WidgetLinkHelper.CreateProcessesDonutWidgetLink(ProcessStatus.Succeed)
            },
            new MonitoringDataItem()
            {
                Label = Localizer["MonitoringProcessesFailed", failedProcessesCount,
                    failedProcessesCount.ToPercentOfValue(processesCountsSum)],
                Value = failedProcessesCount,
                Color = MonitoringSectorColor.Red,
                Link = WidgetLinkHelper.CreateProcessesDonutWidgetLink(ProcessStatus.Failed)
            },
            new MonitoringDataItem()
            {
                Label = Localizer["MonitoringProcessesOther", otherProcessesCount,
                    otherProcessesCount.ToPercentOfValue(processesCountsSum)],
                Value = otherProcessesCount,
                Color = MonitoringSectorColor.Gray,
            },
        ];
    }

    /// <summary>
    /// Projection target holding only the id and the nullable last status, so the query does not
    /// materialize whole schema entities.
    /// </summary>
    private sealed record IdStatusModel()
    {
        public long Id;
        public WorkflowStatuses? Status;
    }

    private async Task<IEnumerable<IdStatusModel>> GetProcessStatusModel(CancellationToken cancellationToken)
    {
        // Soft-deleted schemas are filtered out here, so none of the four counts includes them.
        return await _databaseFactory.QueryAsync<WorkflowSchema, IdStatusModel>(
            async process => await process
                .Where(t => !t.IsDeleted)
                .Select(g => new IdStatusModel()
                {
                    Id = g.Id,
                    Status = g.LastStatus
                })
                .ToListAsync(cancellationToken),
            customUser: SystemMasterUser.Create());

    }
    
    private async Task<int> GetRunningProcessesCountAsync(CancellationToken cancellationToken)
    {
        var proccessModels = await GetProcessStatusModel(cancellationToken);
        return proccessModels.Count(t => t.Status == WorkflowStatuses.InProgress);
    }
    
    private async Task<int> GetSuccessProcessesCountAsync(CancellationToken cancellationToken)
    {
        var proccessModels = await GetProcessStatusModel(cancellationToken);
        return proccessModels.Count(t => t.Status == WorkflowStatuses.Succeed);
    }
    
    private async Task<int> GetFailedProcessesCountAsync(CancellationToken cancellationToken)
    {
        var processesStates = await GetProcessStatusModel(cancellationToken);
        return processesStates.Count(t => t.Status == WorkflowStatuses.Failed);
    }

    private async Task<int> GetOtherProcessesCountAsync(CancellationToken cancellationToken)
    {
        var processesStates = await GetProcessStatusModel(cancellationToken);
        // A null Status differs from all three values, so schemas with no last status are counted
        // here as "other".
        return processesStates.Count(p => p.Status != WorkflowStatuses.InProgress &&
            p.Status != WorkflowStatuses.Failed &&
            p.Status != WorkflowStatuses.Succeed);
    }
}
