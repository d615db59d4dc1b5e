/*
 * Declares one async yes-or-no check over an optional agent id and an optional access group id.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IExecutingAgentAccessService
	{
		Task<bool> CheckAsync(long? agentId, long? accessGroupId);
	}
}
