/*
 * Builds the data for a finished-tasks stripe widget. For one work definition, or for all of them
 * when the id is -1, it counts the finished work items of each start type since the period start.
 * It then turns the four counts into labelled, coloured items that show each count's share of
 * their sum. Every count is its own query through the master database factory, run as the system
 * master user. A second method lists the non-deleted work definitions as id and name pairs for a
 * selection list.
 */
using Microsoft.AspNetCore.Http;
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
using GalmeRo.BusinessLogic.Services.Extensions;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices
{
    public class FinishedTasksStripeWidgetService : IFinishedTasksStripeWidgetService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly int clientTimeZoneOffset;

        /// <summary>
        /// Assigned from outside rather than through the constructor, so it must be set before
        /// GetFinishedTasksStatDataAsync runs, because that method reads it for every label.
        /// </summary>
        public IStringLocalizer Localizer { get; set; }

        public FinishedTasksStripeWidgetService(IMasterDatabaseFactory databaseFactory, IHttpContextAccessor httpContextAccessor)
        {
            _databaseFactory = databaseFactory;
            // Falls back to 0 when GetRequestSettings yields null.
            clientTimeZoneOffset = httpContextAccessor.HttpContext.GetRequestSettings()?.ClientTimeZoneOffset ?? 0;
        }

        public async Task<IEnumerable<MonitoringDataItem>> GetFinishedTasksStatDataAsync(DatePeriod period, long taskId, CancellationToken cancellationToken)
        {
            // The four counts are awaited one after another, and each opens its own query through
            // the factory.
            var finishedTasksByApiItems = await GetFinishedTasksByTypeCountAsync(period, taskId, StartType.Api, cancellationToken);
            var finishedTasksByManualItems = await GetFinishedTasksByTypeCountAsync(period, taskId, StartType.Manually, cancellationToken);
            var finishedTasksByProcessesItems = await GetFinishedTasksByTypeCountAsync(period, taskId, StartType.Process, cancellationToken);
            var finishedTasksBySchedulerItems = await GetFinishedTasksByTypeCountAsync(period, taskId, StartType.Scheduler, cancellationToken);
            // The sum is the base for every percentage; for example, Api 3, Manual 1, Process 0
            // and Scheduler 4 give a total of 8, and the Api label receives 3 and its share of 8.
            var finishedTasksCount = finishedTasksByApiItems + finishedTasksByManualItems + finishedTasksByProcessesItems + finishedTasksBySchedulerItems;
            return new MonitoringDataItem[]
            {
                new MonitoringDataItem
                {
                    // The localized resource takes two format arguments, the raw count and the
                    // value from ToPercentOfValue against the total.
                    Label = Localizer["MonitoringFinishedTasksByApi", finishedTasksByApiItems, finishedTasksByApiItems.ToPercentOfValue(finishedTasksCount)],
                    Value = finishedTasksByApiItems,
                    Color = MonitoringSectorColor.Terracott,
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringFinishedTasksByManual", finishedTasksByManualItems, finishedTasksByManualItems.ToPercentOfValue(finishedTasksCount)],
                    Value = finishedTasksByManualItems,
                    Color = MonitoringSectorColor.Mint
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringFinishedTasksByProcesses", finishedTasksByProcessesItems, finishedTasksByProcessesItems.ToPercentOfValue(finishedTasksCount)],
                    Value = finishedTasksByProcessesItems,
                    Color = MonitoringSectorColor.BlueSteel
                },
                new MonitoringDataItem
                {
                    Label = Localizer["MonitoringFinishedTasksByScheduler", finishedTasksBySchedulerItems, finishedTasksBySchedulerItems.ToPercentOfValue(finishedTasksCount)],
                    Value = finishedTasksBySchedulerItems,
                    Color = MonitoringSectorColor.PurplePink
                }
            };
        }

        public async Task<ParameterList> GetTaskListAsync(CancellationToken cancellationToken)
        {
            // Only definitions not flagged IsDeleted are kept, each mapped to a ComboBoxItem of Id
            // and Name and wrapped in a ParameterList.
            return await _databaseFactory.QueryAsync<WorkDefinition, ParameterList>(async tasks =>
                new ParameterList(await tasks
                    .Where(t => !t.IsDeleted)
                    .Select(q => new ComboBoxItem(q.Id, q.Name))
                    .ToListAsync(cancellationToken)), null, new SystemMasterUser());
        }

        /// <summary>
        /// Counts work items of one start type whose ExecutionEndTime is on or after
        /// period.StartDate; period.EndDate is not read here.
        /// </summary>
        private async Task<int> GetFinishedTasksByTypeCountAsync(DatePeriod period, long workDefinitionId, StartType startType, CancellationToken cancellationToken)
        {
            return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
            {
                // -1 selects every work definition, so the definition filter is left out.
                if (workDefinitionId == -1)
                {
                    return await workItems.CountAsync(th =>
                        th.ExecutionEndTime >= period.StartDate &&
                        th.StartType == startType, cancellationToken);
                }
            
                // Otherwise the count is limited to items of the given work definition.
                return await workItems.CountAsync(th =>
                        th.WorkDefinitionId == workDefinitionId &&
                        th.ExecutionEndTime >= period.StartDate &&
                        th.StartType == startType, cancellationToken);
            }, null, SystemMasterUser.Create());
        }
    }
}
