/*
 * Supplies host and agent figures for a hosts monitoring widget: connected hosts and connected
 * agents as coloured data items, plus total host and agent counts to set beside them. Three counts
 * go through the master database factory's query method as the system master user. The
 * connected-agent count runs through RunInTransactionAsync against the database context instead.
 * The methods share no state other than the factory and the Localizer, and only the
 * connected-agents item reads the Localizer.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;

#nullable enable

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices
{
    public class HostsWidgetService : IHostsWidgetService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        
        /// <summary>
        /// Must be assigned before GetHostsInfoConnectedAgentsData is called, since that method
        /// reads it for its label.
        /// </summary>
        public IStringLocalizer Localizer { get; set; }

        public HostsWidgetService(IMasterDatabaseFactory databaseFactory)
        {
            _databaseFactory = databaseFactory;
        }

        public async Task<MonitoringDataItem> GetHostsInfoConnectedData(CancellationToken cancellationToken)
        {
            // Counts every ConnectedHost row; the Label is the resource key string as it stands,
            // without going through the Localizer.
            return await _databaseFactory.QueryAsync<ConnectedHost, MonitoringDataItem>(async connectedHosts => 
                new MonitoringDataItem
                {
                    Color = MonitoringSectorColor.Blue, 
                    Value = await connectedHosts.CountAsync(cancellationToken),
                    Label = "HostsInfoWidgetConnectedHostsLabel"
                }, null, SystemMasterUser.Create()).ConfigureAwait(false);
        }

        public async Task<int> GetHostsInfoTotalCount(CancellationToken cancellationToken)
        {
            return await _databaseFactory.QueryAsync<Host, int>(async hosts =>
                await hosts.CountAsync(cancellationToken), null, SystemMasterUser.Create())
                .ConfigureAwait(false);
        }

        public async Task<MonitoringDataItem> GetHostsInfoConnectedAgentsData(CancellationToken cancellationToken)
        {
            
            // The lambda writes this captured variable, and it is read only after the transaction
            // call has been awaited.
            var count = 0;
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // A connected host counts as an agent connection only when LastPing has a value.
                count = await db.ConnectedHosts.CountAsync(a => a.LastPing != null, cancellationToken);
            });
            return new MonitoringDataItem
            {
                Color = MonitoringSectorColor.Yellow, 
                Value = count,
                Label = Localizer["HostsInfoWidgetConnectedAgentsLabel"]
            };
        }

        public async Task<int> GetHostsInfoTotalAgentsCount(CancellationToken cancellationToken)
        {
            // Only agents that have a HostId, meaning ones assigned to a host, are counted.
            return await _databaseFactory.QueryAsync<Agent, int>(async agents => 
                await agents.CountAsync(a => a.HostId != null, cancellationToken), null, SystemMasterUser.Create())
                .ConfigureAwait(false);
        }
    }
}
