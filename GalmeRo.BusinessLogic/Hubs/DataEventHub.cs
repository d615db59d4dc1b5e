using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Live updates to signed-in users (agents, hosts, work, queues, workflows), sent by
/// IDataEventHubService; clients only listen.
/// </summary>
[Authorize]
public class DataEventHub : Hub
{
}
