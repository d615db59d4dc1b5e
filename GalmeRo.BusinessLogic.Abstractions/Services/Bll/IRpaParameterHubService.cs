/*
 * Declares parameter access by parameter id or by string key for one agent: reading values and
 * credentials, updating by id, and updating or creating by key.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IRpaParameterHubService
	{
		Task<string> GetValueById(long parameterId, long agentId);

		Task<string> GetValueByKey(string key, long agentId);

        Task<string> GetCredentialById(long parameterId, long agentId);

        Task<string> GetCredentialByKey(string key, long agentId);

        /// <summary>
        /// Here agentId is a required long, unlike the nullable one in the base service.
        /// description and type default to null.
        /// </summary>
        Task UpdateByIdAsync(long parameterId, long agentId, string value, string description = null, DataType? type = null);

        Task UpdateOrCreateByKeyAsync(string key, long agentId, string value, string description = null, DataType? type = null);
    }
}
