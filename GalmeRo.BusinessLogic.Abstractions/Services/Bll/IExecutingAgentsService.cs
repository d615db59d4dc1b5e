/*
 * Declares agent lookups: one agent by id through a caller-supplied database, agent lists and an
 * existence check by agent group ids, and agents to start, filtered by group ids and available
 * host ids.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IExecutingAgentsService
	{
		Task<GalmeRo.Common.Models.Entities.Agent> GetAsync(IMasterDataBase db, long id);

		Task<List<GalmeRo.Common.Models.Entities.Agent>> GetAgentAsync(IEnumerable<long> agentGroupIds);

		Task<bool> AnyAgentExistAsync(IEnumerable<long> agentGroupIds);

		Task<List<Common.Models.Entities.Agent>> GetAgentsForStartAsync(IMasterDataBase db, IEnumerable<long> agentGroupIds, List<long> availableHostsIds);
	}
}
