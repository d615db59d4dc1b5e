/*
 * Declares host-side operations: checking whether an agent can start on a host, listing available
 * host ids, and starting or stopping an agent session.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
    public interface IExecutingHostsService
    {
        /// <summary>
        /// agentClientId defaults to an empty string when it is omitted.
        /// </summary>
        Task<bool> CanStartAgentByHostBool(long hostId, string agentClientId = "");
        Task<List<long>> AvailableHosts(IMasterDataBase db);

		/// <summary>
		/// Each session call has two overloads: one takes only an agent id, the other takes a
		/// caller's database and an agent entity.
		/// </summary>
		Task StartAgentSessionAsync(long agentId);
		Task StartAgentSessionAsync(IMasterDataBase db, Common.Models.Entities.Agent agent);
		Task StopAgentSessionAsync(long agentId);
		Task StopAgentSessionAsync(IMasterDataBase db, Common.Models.Entities.Agent agent);

	}
}
