/*
 * Loads agents for the given agent groups and answers whether any group link exists. It reads
 * either through the database factory as the system master user or through a caller's database.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Microsoft.Extensions.Configuration;

namespace GalmeRo.BusinessLogic.Services.Bll
{
    public class ExecutingAgentsService : IExecutingAgentsService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IConfiguration _configuration;
        
        public ExecutingAgentsService(IMasterDatabaseFactory databaseFactory, IConfiguration configuration)
        {
            _databaseFactory = databaseFactory;
            _configuration = configuration;
        }
        
        /// <summary>
        /// Loads one agent by id on the caller's db, with its Detailed and Host navigations
        /// included.
        /// </summary>
        public async Task<Agent> GetAsync(IMasterDataBase db, long id)
        {
            return await db.GetByIdOrThrowAsync<Agent>(id, 
                QueryInclude<Agent>.Define(x 
                    => x.Include(p => p.Detailed).Include(p=>p.Host)
                ));
        }
        
        /// <summary>
        /// Each matching AgentGroupAgent row yields its agent, so an agent that belongs to two of
        /// the groups appears twice. Host is not included here.
        /// </summary>
        public async Task<List<Agent>> GetAgentAsync(IEnumerable<long> agentGroupIds)
        {
            return await _databaseFactory.QueryAsync<AgentGroupAgent, List<Agent>>(
                items => items.Where(p => agentGroupIds.Contains(p.AgentGroupId))
                    .Select(p => p.Agent)
                    .OrderBy(p=>p.ActionChangeTime)
                    .ToListAsync(),
                QueryInclude<AgentGroupAgent>.Define(x
                    => x.Include(p => p.Agent)
                        .ThenInclude(p => p.Detailed)),
                SystemMasterUser.Create()
            );
        }
        
        /// <summary>
        /// Returns true when any link row exists for the groups, whatever state its agent is in.
        /// </summary>
        public async Task<bool> AnyAgentExistAsync(IEnumerable<long> agentGroupIds)
        {
            return await _databaseFactory.HasAnyAsync<AgentGroupAgent>(p => agentGroupIds.Contains(p.AgentGroupId), SystemMasterUser.Create());
        }
        
        public async Task<List<Agent>> GetAgentsForStartAsync(
            IMasterDataBase db,
            IEnumerable<long> agentGroupIds, 
            List<long> availableHostsIds)
        {
            // Unlike the lookups above, this runs on the caller's db, and no custom user is
            // passed.
            return await db.QueryAsync<AgentGroupAgent, List<Agent>>(async items =>
                {
                    // Filters by group and by available host and orders by oldest ActionChangeTime
                    // first. An empty host list therefore yields an empty result.
                    var result = await items
                        .Where(p => agentGroupIds.Contains(p.AgentGroupId))
                        .Where(p => availableHostsIds.Contains(p.Agent.Host.Id))
                        .OrderBy(p => p.Agent.ActionChangeTime)
                        .Select(p => p.Agent)
                        .Include(p => p.Detailed)
                        .Include(p => p.Host)
                        .ToListAsync();
                    
                    return result;
                });
        }
    }
}
