/*
 * Asks a host, found by name, to start or stop the agent with a given Guid key.
 */
using System;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IHostHubService
{
    Task StartAgentAsync(string hostName, Guid agentKey);

    Task StopAgentAsync(string hostName, Guid agentKey);
}
