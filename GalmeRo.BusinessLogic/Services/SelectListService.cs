/*
 * Builds sorted pick-list entries for agents, hosts, valid licenses and data parameters from the
 * master database. Each method passes db.QueryAsync a lambda that sorts and projects one entity
 * set, then copies the awaited result into a new List. The methods share only the injected
 * factory, so they can be called in any order.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services;

public class SelectListService(IMasterDatabaseFactory db) : ISelectListService
{
    /// <summary>
    /// The include asks for the Agent navigation that the projection reads, and each Id is turned
    /// into a string for SelectItem.Value.
    /// </summary>
    public async Task<List<SelectItem>> ListAgents()
    {
        return (await db.QueryAsync<AgentFacade, SelectItem>(async items =>
            await items.OrderBy(x => x.Agent.Name).Select(x => new SelectItem
            {
                Value = x.Agent.Id.ToString(),
                Text = x.Agent.Name
            }).ToListAsync(), include: QueryInclude<AgentFacade>.Define(x => x.Include(i => i.Agent)))).ToList();
    }

    public async Task<List<SelectItem>> ListHosts()
    {
        return (await db.QueryAsync<HostFacade, SelectItem>(async items =>
            await items.OrderBy(x => x.Host.Name).Select(x => new SelectItem
            {
                Value = x.Host.Id.ToString(),
                Text = x.Host.Name
            }).ToListAsync(), include: QueryInclude<HostFacade>.Define(x => x.Include(i => i.Host)))).ToList();
    }

    /// <summary>
    /// With hideSecrets true, StandardCredential and AuthCredential values come back as "******"
    /// while other types keep their value. With false, every value is returned unchanged.
    /// </summary>
    public async Task<List<DataItem>> ListData(bool hideSecrets)
    {
        return (await db.QueryAsync<RpaParameter, DataItem>(async items =>
            await items.OrderBy(x => x.Key).Select(x => new DataItem
            {
                Id = x.Id,
                Type = x.Type,
                Key = x.Key,
                Value = !hideSecrets ? x.Value : x.Type == GalmeRo.Common.Models.Enums.DataType.StandardCredential || x.Type == GalmeRo.Common.Models.Enums.DataType.AuthCredential ? "******" : x.Value
            }).ToListAsync())).ToList();
    }
    
    /// <summary>
    /// Only licenses whose status is Valid are listed, sorted by name, and each keeps its
    /// AccessGroupId.
    /// </summary>
    public async Task<List<SelectItem>> ListCompetitiveLicenses()
    {
        return (await db.QueryAsync<RobotLicense, SelectItem>(async items =>
            await items.Where(x => x.LicenseStatus == EVVIVIO.Utilities.QLicenseCore.LicenseStatus.Valid).OrderBy(x => x.Name).Select(x => new SelectItem
            {
                Value = x.Id.ToString(),
                Text = x.Name,
                AccessGroupId = x.AccessGroupId
            }).ToListAsync())).ToList();
    }
}
