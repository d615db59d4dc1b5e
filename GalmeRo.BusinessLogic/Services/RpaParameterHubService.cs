/*
 * Exposes parameter reads, credential reads and updates to an executing agent, and gates each one
 * on whether that agent may use the parameter's access group. Lookups by id or by key load the
 * parameter together with its AccessGroup as the system master user and check access. They then
 * hand the entity to the base service, which resolves overrides, decryption and validation.
 * Updates run in a transaction as the system master user, mutate the entity through
 * SetValueToDataAsync, mark it updated or inserted, and commit inside the same callback.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Services
{
    public class RpaParameterHubService : IRpaParameterHubService
    {
        private readonly IExecutingAgentAccessService _executingAgentAccessService;
        private readonly IRpaParameterBaseService _baseService;
        private readonly IMasterDatabaseFactory _databaseFactory;

        public RpaParameterHubService(
            IExecutingAgentAccessService executingAgentAccessService,
            IRpaParameterBaseService baseService,
            IMasterDatabaseFactory databaseFactory)
        {
            _executingAgentAccessService = executingAgentAccessService;
            _baseService = baseService;
            _databaseFactory = databaseFactory;
        }

        /// <summary>
        /// An unknown id makes GetDataById return null, which GetValue turns into
        /// ItemNotFoundException. A parameter that exists but is denied throws
        /// UnauthorizedAccessException before any value is read.
        /// </summary>
        public async Task<string?> GetValueById(long parameterId, long agentId)
        {
            var parameter = await GetDataById(parameterId, agentId);
            return await _baseService.GetValue(parameter, agentId);
        }

        public async Task<string?> GetValueByKey(string key, long agentId)
        {
            var parameter = await GetDataByKey(key, agentId);
            return await _baseService.GetValue(parameter, agentId);
        }

        /// <summary>
        /// Uses the same lookup and access check as GetValueById, then decrypts. A non-credential
        /// parameter fails with BusinessLogicException.
        /// </summary>
        public async Task<string?> GetCredentialById(long parameterId, long agentId)
        {
            var parameter = await GetDataById(parameterId, agentId);
            return await _baseService.GetCredential(parameter, agentId);
        }

        public async Task<string?> GetCredentialByKey(string key, long agentId)
        {
            var parameter = await GetDataByKey(key, agentId);
            return await _baseService.GetCredential(parameter, agentId);
        }

        /// <summary>
        /// Changes the parameter's shared value only; per-agent override rows are left as they are.
        /// </summary>
        public async Task UpdateByIdAsync(long parameterId, long agentId, string value, string? description = null, DataType? type = null)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var parameter = await db.GetByIdOrThrowAsync<RpaParameter>(parameterId);

                if (parameter is null)
                {
                    throw new ItemNotFoundException("Data not found");
                }

                // The access check runs before the entity is mutated, so a denied agent leaves the
                // parameter unchanged and nothing is committed.
                await CheckRpaParameterAccessAsync(parameter, agentId);

                db.Update(
                    await _baseService.SetValueToDataAsync(parameter, value, description, type));

                await db.CommitAsync();
            }, SystemMasterUser.Create());
        }

        public async Task UpdateOrCreateByKeyAsync(string key, long agentId, string value, string? description = null, DataType? type = null)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // The key lookup loads no AccessGroup; the access check later needs only
                // AccessGroupId.
                var parameter = await db.FindAsync<RpaParameter>(p => p.Key == key);

                // A new key is created with the supplied value, checked and stored as its type
                // requires. No access check applies because the parameter has no access group yet.
                if (parameter is null)
                {
                    db.Insert(await _baseService.SetValueToDataAsync(new RpaParameter
                    {
                        Description = description ?? "",
                        Key = key,
                        Value = "",
                        Type = type ?? DataType.Text
                    }, value));
                }
                else
                {
                    // Only an existing key is checked against the agent's access group before it
                    // is overwritten.
                    await CheckRpaParameterAccessAsync(parameter, agentId);

                    db.Update(
                        await _baseService.SetValueToDataAsync(parameter, value, description, type ?? parameter.Type));
                }

                await db.CommitAsync();
            }, SystemMasterUser.Create());
        }

        /// <summary>
        /// Returns null instead of throwing, so a missing parameter is reported by the base service
        /// as ItemNotFoundException.
        /// </summary>
        private async Task<RpaParameter?> GetDataById(long parameterId, long agentId)
        {
            var parameter = await _databaseFactory
                            .GetByIdAsync<RpaParameter>(
                                parameterId,
                                QueryInclude<RpaParameter>.Define(x => x.Include(a => a.AccessGroup)),
                                SystemMasterUser.Create());

            if (parameter is null)
            {
                return null;
            }

            await CheckRpaParameterAccessAsync(parameter, agentId);

            return parameter;
        }

        private async Task<RpaParameter?> GetDataByKey(string key, long agentId)
        {
            var parameter = await _databaseFactory
                            .QuerySingleAsync<RpaParameter>(
                                parameters => parameters.FirstOrDefaultAsync(p => p.Key == key),
                                QueryInclude<RpaParameter>.Define(x => x.Include(a => a.AccessGroup)),
                                SystemMasterUser.Create());

            if (parameter is null)
            {
                return null;
            }

            await CheckRpaParameterAccessAsync(parameter, agentId);

            return parameter;
        }

        private async Task CheckRpaParameterAccessAsync(RpaParameter rpaParameter, long agentId)
        {
            // Access depends on the agent id and the parameter's AccessGroupId; a denial throws
            // UnauthorizedAccessException, which stops the read or the transaction.
            var isAccessGranted = await _executingAgentAccessService.CheckAsync(agentId, rpaParameter.AccessGroupId);

            if (!isAccessGranted)
            {
                throw new UnauthorizedAccessException("Access to the data is not authorized");
            }
        }
    }
}
