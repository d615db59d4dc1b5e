/*
 * Resolves which of a requested set of agent group ids can be used under a given access group,
 * reading through the master database factory as the system master user. Agent selection uses the
 * result, and an empty list means no group qualifies.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services.Bll
{
    public class ExecutingAgentGroupsService : IExecutingAgentGroupsService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;

        public ExecutingAgentGroupsService(IMasterDatabaseFactory databaseFactory)
        {
            _databaseFactory = databaseFactory;
        }

        public async Task<List<long>> GetAsync(
            long? accessGroupId, 
            long[] agentGroupIds)
        {
            // A null accessGroupId matches only groups with no access groups at all. Otherwise a
            // group must be linked to that id, and in both cases its id must be in agentGroupIds.
            return await _databaseFactory.QueryAsync<AgentGroup, List<long>>(
                async ag => await ag.Where(p => (p.AccessGroups.Any(a => a.Id == accessGroupId) || accessGroupId == null && !p.AccessGroups.Any()) && agentGroupIds.Contains(p.Id))
                    .Select(p => p.Id)
                    .ToListAsync(),
                customUser: SystemMasterUser.Create()
            );
        }
        
    }
}
