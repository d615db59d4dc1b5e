using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.Common.Models.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Declares host lookups by id, Guid key or agent id, and the agents of a host. It also tracks
    /// connected hosts: adding, fetching, removing, pinging, recording versions, checking
    /// connection and notifying status changes.
    /// </summary>
    public interface IHostsService
    {
        /// <summary>
        /// Registers a connection from a HubClientIdentifier and returns the resulting
        /// ConnectedHost.
        /// </summary>
        Task<ConnectedHost> AddConnectedHost(HubClientIdentifier hostId);

        Task<List<Agent>> GetAgentsByHost(long hostId);

        Task<ConnectedHost> GetConnectedHost(Host host);

        Task<Host> GetHostById(long id);

        Task<Host> GetHostByKeyAsync(Guid key);

        /// <summary>
        /// Gets the host by hostAgent ID.
        /// </summary>
        /// <param name="agentId">ID of the host agent.</param>
        /// <returns>Host.</returns>
        Task<Host> GetHostByAgentId(long agentId);

        Task<bool> IsHostConnectedAsync(long hostId);
        
        /// <summary>
        /// Overload for callers that already hold a Host rather than only its id.
        /// </summary>
        Task<bool> IsHostConnectedAsync(Host host);

        /// <summary>
        /// The connectedHost argument is optional and defaults to null.
        /// </summary>
        Task NotifyHostStatusChangedAsync(Host host, ConnectedHost connectedHost = null);

        Task RemoveConnectedHost(long hostId);
        
        Task UpdateConnectedHostPingAsync(ConnectedHost connectedHost);

        /// <summary>
        /// Returns the ConnectedHost after the version is recorded for the given Host.
        /// </summary>
        Task<ConnectedHost> UpdateConnectedHostVersionAsync(Host host, string version);
    }
}
