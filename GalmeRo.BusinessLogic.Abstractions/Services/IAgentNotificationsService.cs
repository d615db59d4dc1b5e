/*
 * Three asynchronous agent notifications: waiting to reconnect, a connection state, and an action
 * change.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentNotificationsService
{
    /// <summary>
    /// Takes the whole Agent entity, as does the action-change notice.
    /// </summary>
    Task NotifyAgentWaitReconnectingAsync(Agent agent);
    /// <summary>
    /// Broadcasts a connection state change.
    /// </summary>
    Task NotifyAgentsStatusChangedAsync(ConnectionState connectionState);
    Task NotifyAgentsActionChangedAsync(Agent agent);
}
