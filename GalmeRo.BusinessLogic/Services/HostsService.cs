/*
 * Keeps the ConnectedHost rows that mark hosts as online. A row is inserted on connect with the
 * current ticks as LastPing, updated on a ping or a version change, and removed on disconnect. A
 * host counts as connected only while its LastPing is at most 30 seconds old. That status, with
 * the host version, is pushed to the data event hub. Host and agent lookups go through the
 * database factory and the agents service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services
{
    public class HostsService : IHostsService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IAgentsService _agentsService;
        private readonly IDataEventHubService _dataEventHubService;
        public int HostsCount { get; set; }

        public HostsService(IMasterDatabaseFactory databaseFactory, IAgentsService agentsService,
            IDataEventHubService dataEventHubService)
        {
            _databaseFactory = databaseFactory;
            _agentsService = agentsService;
            _dataEventHubService = dataEventHubService;
        }

        public async Task UpdateConnectedHostPingAsync(ConnectedHost connectedHost)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Reloads the row by the passed HostId inside the transaction instead of saving
                // the given instance.
                var dbConnectedHost = await db.GetByIdAsync<ConnectedHost>(connectedHost.HostId);
                dbConnectedHost.UpdatePing();
                db.Update(dbConnectedHost);
                await db.CommitAsync();
            });
        }
        
        public async Task<ConnectedHost> UpdateConnectedHostVersionAsync(Host host, string version)
        {
            return await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Looks the ConnectedHost up by the host's Id and returns it after the new version
                // is committed.
                var connectedHost = await db.GetByIdAsync<ConnectedHost>(host.Id);
                connectedHost.HostVersion = version;
                db.Update(connectedHost);
                await db.CommitAsync();
                return connectedHost;
            });
        }
        
        public async Task<Host> GetHostById(long id)
        {
            return await _databaseFactory.GetByIdAsync<Host>(id);
        }
        
        public async Task<Host> GetHostByKeyAsync(Guid key)
        {
            return await _databaseFactory.QuerySingleAsync<Host>(hosts => hosts.SingleOrDefaultAsync(p => p.Key == key));
        }

        public async Task<List<Agent>> GetAgentsByHost(long hostId)
        {
            return await _databaseFactory.QueryAsync<Agent, List<Agent>>(agents =>
                agents.Where(agent => agent.HostId == hostId).ToListAsync());
        }

        public async Task<bool> IsHostConnectedAsync(long hostId)
        {
            var connectedHost = await _databaseFactory.GetByIdAsync<ConnectedHost>(hostId);
            return IsHostConnected(connectedHost);
        }
        
        public async Task<bool> IsHostConnectedAsync(Host host)
        {
            var connectedHost = await GetConnectedHost(host);
            return IsHostConnected(connectedHost);
        }

        private static bool IsHostConnected(ConnectedHost connectedHost)
        {
            if (connectedHost == null)
            {
                return false;
            }

            // A null LastPing counts as tick 0, which gives a span of centuries, so the host is
            // reported offline. Example: a LastPing taken 25 seconds ago gives 25 <= 30,
            // connected; one taken 31 seconds ago gives false. Ticks are compared against
            // DateTimeOffset.Now, the clock used when the row is inserted.
            long lastPing = connectedHost.LastPing ?? new TimeSpan().Ticks;
            var pingSpan = new TimeSpan(DateTimeOffset.Now.Ticks) - new TimeSpan(lastPing);
            return pingSpan.TotalSeconds <= 30;
        }
        
        public async Task<ConnectedHost> GetConnectedHost(Host host)
        {
            return await _databaseFactory.GetByIdAsync<ConnectedHost>(host.Id);
        }

        public async Task<ConnectedHost> AddConnectedHost(HubClientIdentifier hostId)
        {
            return await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Id.Value throws InvalidOperationException when the identifier has no Id, and a
                // null Version leaves HostVersion null. LastPing starts at the connection time, so
                // a new host counts as connected for its first 30 seconds.
                var connectedHost = db.Insert(new ConnectedHost { HostId = hostId.Id.Value, HostVersion = hostId.Version?.ToString(), LastPing = DateTimeOffset.Now.Ticks });
                await db.CommitAsync();
                return connectedHost;
            });
        }
        
        public async Task RemoveConnectedHost(long hostId)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Found by HostId through a predicate, unlike the id lookups above.
                var connectedHost = await db.FindAsync<ConnectedHost>(p => p.HostId == hostId);
                db.Remove(connectedHost);
                await db.CommitAsync();
            });
        }

        public async Task NotifyHostStatusChangedAsync(Host host, ConnectedHost connectedHost = null)
        {
            // With the default null connectedHost, the host is reported as disconnected with an
            // empty version string.
            await _dataEventHubService.HostStatusUpdateAsync(host.ClientId, host.Id, IsHostConnected(connectedHost), connectedHost?.HostVersion ?? string.Empty);
        }

        public async Task<Host> GetHostByAgentId(long agentId)
        {
            // An unknown agent throws KeyNotFoundException, while an agent with no HostId yields
            // null rather than an exception.
            var agent = await _agentsService.GetAgentByIdAsync(agentId);
            if (agent == null)
            {
                throw new KeyNotFoundException();
            }

            if (agent.HostId == null)
            {
                return null;
            }
            return await GetHostById(agent.HostId.Value);
        }
    }
}
