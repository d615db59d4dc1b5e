/*
 * Builds the lists of agent groups, projects, RPA parameters and work queues that the current user
 * may pick from. Each method first loads the user's access group ids, and three of them ask only
 * for groups that grant the matching read permission. Admins see everything, and items without an
 * access group are visible to everyone. Agent groups are filtered in memory after loading, while
 * the other three lists are filtered inside the database query. Every list is ordered by Id.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

public class AccessGroupSelectListsService(IMasterDatabaseFactory databaseFactory, IMasterUser masterUser)
    : IAccessGroupSelectListsService
{
    public async Task<List<AgentGroup>> GetAgentGroupsAsync()
    {
        var userAccessGroupIds = await masterUser.GetAccessGroupIdsAsync();
        // All agent groups are loaded with their access groups included, so the in-memory filter
        // below can inspect them.
        var agentGroups = await databaseFactory
            .QueryAsync<AgentGroup, List<AgentGroup>>(async query =>
                    await query.OrderBy(o => o.Id).ToListAsync(),
                QueryInclude<AgentGroup>.Define(x => x.Include(i => i.AccessGroups).Include(i => i.Agents)));

        // A group with a null or empty access group list stays visible. Otherwise it needs at
        // least one access group in the user's set. For example, with user ids {3}, a group linked
        // to {2, 3} is kept and a group linked to {2} is dropped.
        if (!masterUser.IsAdmin)
            agentGroups = agentGroups.Where(w =>
                w.AccessGroups is null or { Count: 0 } ||
                w.AccessGroups.Any(a => userAccessGroupIds.Contains(a.Id))).ToList();

        return agentGroups;
    }

    public async Task<List<RpaProject>> GetProjectsAsync()
    {
        var userAccessGroupIds = await masterUser.GetAccessGroupIdsAsync(PermissionEnum.ProjectRead);
        return await databaseFactory
            .QueryAsync<RpaProject, List<RpaProject>>(async query => await query
                .Where(w => masterUser.IsAdmin || w.AccessGroupId == null ||
                            userAccessGroupIds.Contains(w.AccessGroupId!.Value))
                .OrderBy(o => o.Id)
                .ToListAsync());
    }

    public async Task<List<RpaParameter>> GetRpaParametersAsync()
    {
        var userAccessGroupIds = await masterUser.GetAccessGroupIdsAsync(PermissionEnum.RpaParameterRead);
        return await databaseFactory
            .QueryAsync<RpaParameter, List<RpaParameter>>(async query => await query
                .Where(w => masterUser.IsAdmin || w.AccessGroupId == null ||
                            userAccessGroupIds.Contains(w.AccessGroupId!.Value))
                .OrderBy(o => o.Id)
                .ToListAsync());
    }

    public async Task<List<WorkQueue>> GetWorkQueuesAsync()
    {
        var userAccessGroupIds = await masterUser.GetAccessGroupIdsAsync(PermissionEnum.WorkQueueRead);
        return await databaseFactory
            .QueryAsync<WorkQueue, List<WorkQueue>>(async query => await query
                .Where(w => masterUser.IsAdmin || w.AccessGroupId == null ||
                            userAccessGroupIds.Contains(w.AccessGroupId!.Value))
                .OrderBy(o => o.Id)
                .ToListAsync());
    }
}
