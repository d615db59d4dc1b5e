/*
 * Sends commands to agents over SignalR, addressing some by name and others by numeric id.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IAgentHubService
{
    Task DisconnectAsync(string agentName);

    Task<byte[]> RequestScreenAsync(long agentId);

    Task<string> RequestDiagnosticDataAsync(long agentId, int processCount, int logCount);

    Task RunRobotAsync(string agentName, byte[] fileR, string entryPoint, string sentParameters);
    /// <summary>
    /// Unlike RunRobotAsync, passes a file id and hash instead of the file bytes.
    /// </summary>
    Task RunRobotWithoutProjectBinaryAsync(string agentName, string fileId, string fileHash, string entryPoint, string sentParameters);

    Task StopRobotAsync(string agentName);

    Task<StateModel> GetStateAsync(long agentId);
}
