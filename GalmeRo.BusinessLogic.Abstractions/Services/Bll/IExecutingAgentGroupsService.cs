/*
 * Declares one async call that maps an optional access group id and an array of agent group ids to
 * a list of ids.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IExecutingAgentGroupsService
	{
		Task<List<long>> GetAsync(long? accessGroupId, long[] agentGroupIds);
	}
}
