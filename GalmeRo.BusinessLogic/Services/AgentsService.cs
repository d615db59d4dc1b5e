/*
 * Reads Agent rows from the master database through the factory. Each method passes a query lambda
 * and, where needed, an include definition for the Detailed navigation, and gets back one entity,
 * an array or a list.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services
{
    public class AgentsService : IAgentsService
    {
        private readonly IMasterDatabaseFactory _masterDatabaseFactory;

        public AgentsService(IMasterDatabaseFactory masterDatabaseFactory)
        {
            _masterDatabaseFactory = masterDatabaseFactory;
        }

        /// <summary>
        /// The detailed flag decides whether Detailed is loaded; when it is false, an empty include
        /// is passed.
        /// </summary>
        public async Task<Agent?> GetAgentByIdAsync(long id, bool detailed = false) =>
            await _masterDatabaseFactory.QuerySingleAsync<Agent>(
                async query => await query.FirstOrDefaultAsync(m => m.Id == id),
                detailed
                    ? QueryInclude<Agent>.Define(x => x.Include(p => p.Detailed))
                    : QueryInclude<Agent>.Empty()
            );

        /// <summary>
        /// SingleOrDefaultAsync throws if more than one agent shares this host and key; Detailed is
        /// always loaded.
        /// </summary>
        public async Task<Agent?> GetAgentByKeyAndHostIdAsync(long hostId, Guid key) =>
            await _masterDatabaseFactory.QuerySingleAsync<Agent>(
                agents => agents.SingleOrDefaultAsync(p => p.HostId == hostId && p.Key == key),
                QueryInclude<Agent>.Define(x => x.Include(i => i.Detailed))
            );

        /// <summary>
        /// Returns every agent ordered by Id; no state or action filter is applied.
        /// </summary>
        public async Task<Agent[]> GetAvailableAgentsAsync()
        {
            return (await _masterDatabaseFactory.QueryAsync<Agent>(
                async query => await query.OrderBy(o => o.Id).ToListAsync()
            )).ToArray();
        }

        /// <summary>
        /// The filter on Detailed.Login becomes part of the query; no include definition is passed
        /// here.
        /// </summary>
        public async Task<Agent?> GetAgentByCredentialNameAndHostIdAsync(string credName, long hostId) =>
            await _masterDatabaseFactory.QuerySingleAsync<Agent>(async query =>
                await query.FirstOrDefaultAsync(x => x.Detailed.Login == credName && x.HostId == hostId)
            );

        /// <summary>
        /// Keeps agents whose ActionChangeTime is at or before the cutoff, oldest first; with a
        /// cutoff of 10:00, a change at 09:55 is included and one at 10:05 is not.
        /// </summary>
        public async Task<List<Agent>> GetListAsync(
            AgentState state,
            AgentAction action,
            DateTime minActionChangeTime) =>
            await _masterDatabaseFactory.QueryAsync<Agent, List<Agent>>(
                async query =>
                    await query
                        .Where(p => p.State == state && p.Action == action && p.ActionChangeTime <= minActionChangeTime)
                        .OrderBy(o => o.ActionChangeTime)
                        .ToListAsync()
            );
    }
}
