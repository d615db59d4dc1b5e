/*
 * Builds the four-slice agent state chart for a monitoring widget. The public method awaits four
 * private counts one after another and sums them into a single total. It then turns each count
 * into a localized, colored item whose label carries the count and its share of that total.
 * Session counts come from AgentSession rows inside RunInTransactionAsync, while starting and
 * stopping counts come from Agent rows through the factory's own CountAsync.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;

public class AgentsWidgetService : IAgentsWidgetService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    /// <summary>
    /// The constructor leaves this unset, and GetAgentsCurrentStateDataAsync dereferences it for
    /// every label, so it must be assigned before that call.
    /// </summary>
    public IStringLocalizer Localizer { get; set; }

    public AgentsWidgetService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<IEnumerable<MonitoringDataItem>> GetAgentsCurrentStateDataAsync(CancellationToken cancellationToken)
    {
        // Each count is its own query awaited in turn, so rows changing between queries can make
        // the four numbers disagree with any single moment.
        int disconnectedAgentsCount = await GetDisconnectedAgentsCountAsync(cancellationToken);
        int connectedAgentsCount = await GetConnectedAgentsCountAsync(cancellationToken);
        int startingAgentsCount = await GetStartingAgentsCountAsync(cancellationToken);
        int stoppingAgentsCount = await GetStoppingAgentsCountAsync(cancellationToken);

        // The total mixes session counts with agent action counts and is the shared denominator
        // for every percentage: 6 connected, 3 disconnected, 1 starting and 0 stopping give 10.
        int total = disconnectedAgentsCount + connectedAgentsCount + startingAgentsCount + stoppingAgentsCount;

        var monitoringData = new[]
        {
            new MonitoringDataItem
            {
                // The busy slice is fed by the connected session count and the free slice by the
                // disconnected one; items come back ordered busy, starting, stopping, free.
                Label = Localizer["MonitoringAgentsBusy", connectedAgentsCount, connectedAgentsCount.ToPercentOfValue(total)],
                Value = connectedAgentsCount,
                Color = MonitoringSectorColor.Green
            },

            new MonitoringDataItem
            {
                Label = Localizer["MonitoringAgentsStarting", startingAgentsCount, startingAgentsCount.ToPercentOfValue(total)],
                Value = startingAgentsCount,
                Color = MonitoringSectorColor.Yellow
            },

            new MonitoringDataItem
            {
                Label = Localizer["MonitoringAgentsStopping", stoppingAgentsCount, stoppingAgentsCount.ToPercentOfValue(total)],
                Value = stoppingAgentsCount,
                Color = MonitoringSectorColor.Red
            },

            new MonitoringDataItem
            {
                Label = Localizer["MonitoringAgentsFree", disconnectedAgentsCount, disconnectedAgentsCount.ToPercentOfValue(total)],
                Value = disconnectedAgentsCount,
                Color = MonitoringSectorColor.Gray
            }
        };

        return monitoringData;
    }

    private async Task<int> GetDisconnectedAgentsCountAsync(CancellationToken cancellationToken)
    {
        int count = 0;
        // count is written inside the delegate and read only after the awaited transaction call
        // returns.
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Sessions with a disconnect time set count as disconnected; the connected count below
            // matches a null DisconnectTime, so the two cover every session row between them.
            count = await db.CountAsync<AgentSession>(s => s.DisconnectTime != null, SystemMasterUser.Create(), cancellationToken);
        });
        return count;
    }

    private async Task<int> GetConnectedAgentsCountAsync(CancellationToken cancellationToken)
    {
        int count = 0;
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            count = await db.CountAsync<AgentSession>(s => s.DisconnectTime == null, SystemMasterUser.Create(), cancellationToken);
        });
        return count;
    }

    private async Task<int> GetStartingAgentsCountAsync(CancellationToken cancellationToken)
    {
        // Counts agents whose pending action is Start.
        return await _databaseFactory.CountAsync<Agent>(a => a.Action == AgentAction.Start, SystemMasterUser.Create(), cancellationToken);
    }

    private async Task<int> GetStoppingAgentsCountAsync(CancellationToken cancellationToken)
    {
        return await _databaseFactory.CountAsync<Agent>(a => a.Action == AgentAction.Stop, SystemMasterUser.Create(), cancellationToken);
    }
}
