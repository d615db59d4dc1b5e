/*
 * Declares agent selection for work: getting an agent model for a work definition, fetching a
 * reserved agent by id, and checking whether any agents exist for a work definition.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;


namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IExecutingAgentManager
	{
		/// <summary>
		/// The caller passes its own IMasterDataBase, so the lookup runs through that database
		/// handle.
		/// </summary>
		Task<ExecutingAgentModel> GetFreeAgentAsync(IMasterDataBase db, WorkDefinition workDefinition);

		Task<Common.Models.Entities.Agent> GetReservedAgentAsync(IMasterDataBase db, long agentId);

		Task<bool> AnyAgentsExistAsync(WorkDefinition workDefinition);
	}
}
