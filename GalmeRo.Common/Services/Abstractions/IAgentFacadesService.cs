/*
 * Fetches the facade for one agent by its numeric id.
 */
using GalmeRo.Common.Models.Entities;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IAgentFacadesService
{
    Task<AgentFacade> GetByAgentIdAsync(long agentId);
}
