/*
 * Reads and writes RPA parameter entities through the master database factory, and leaves value
 * and credential resolution and value assignment to the injected base service. The id and key
 * getters load one entity and pass it with the optional agent id to the base service, so they
 * differ only in how the row is found. Writes run inside RunInTransactionAsync, where the base
 * service fills the entity before Update or Insert and then CommitAsync. The two list methods
 * return plain entity lists, one filtered by access group name and one by a set of ids.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services;

public class RpaParameterService : IRpaParameterService
{
    private readonly IRpaParameterBaseService _baseService;
    private readonly IMasterDatabaseFactory _databaseFactory;

    public RpaParameterService(
        IRpaParameterBaseService baseService,
        IMasterDatabaseFactory databaseFactory
    )
    {
        _baseService = baseService;
        _databaseFactory = databaseFactory;
    }

    public async Task<string?> GetValueById(long parameterId, long? agentId)
    {
        var param = await GetDataById(parameterId);

        return await _baseService.GetValue(param, agentId);
    }

    public async Task<string?> GetValueByKey(string key, long? agentId)
    {
        var param = await GetDataByKey(key);

        return await _baseService.GetValue(param, agentId);
    }

    /// <summary>
    /// A null or empty name returns every parameter. Any other name keeps only rows linked to an
    /// access group with exactly that name, so a filter such as "Ops" drops rows that have no
    /// group. AccessGroup is loaded with each row through the include.
    /// </summary>
    public async Task<List<RpaParameter>> ListAsync(string? accessGroupName)
    {
        return await _databaseFactory.QueryAsync(async data =>
        {
            if (!string.IsNullOrEmpty(accessGroupName))
            {
                return await data
                    .Where(x => x.AccessGroupId.HasValue
                        && x.AccessGroup!.Name == accessGroupName)
                    .ToListAsync();
            }

            return await data.ToListAsync();
        }, include: QueryInclude<RpaParameter>
            .Define(x => x.Include(a => a.AccessGroup)));
    }

    public async Task<string?> GetCredentialById(long parameterId, long? agentId)
    {
        var param = await GetDataById(parameterId);

        return await _baseService.GetCredential(param, agentId);
    }

    public async Task<string?> GetCredentialByKey(string key, long? agentId)
    {
        var param = await GetDataByKey(key);

        return await _baseService.GetCredential(param, agentId);
    }

    /// <summary>
    /// Shared by the value and credential getters by id. The query yields the first row with that
    /// id, or null, and QuerySingleOrThrowAsync handles the result.
    /// </summary>
    private async Task<RpaParameter> GetDataById(long parameterId)
    {
        return await _databaseFactory.QuerySingleOrThrowAsync<RpaParameter>(async parameters =>
        {
            return await parameters
                    .FirstOrDefaultAsync(p => p.Id == parameterId);
        });
    }

    private async Task<RpaParameter> GetDataByKey(string key)
    {
        return await _databaseFactory.QuerySingleOrThrowAsync<RpaParameter>(async parameters =>
        {
            return await parameters
                    .FirstOrDefaultAsync(p => p.Key == key);
        });
    }

    /// <summary>
    /// An empty list matches no rows and returns an empty list. Repeated ids still give each
    /// matching row once, and ids with no row are skipped.
    /// </summary>
    public async Task<List<RpaParameter>> ListByIdsArrAsync(List<long> parametersIds)
    {
        return await _databaseFactory.QueryAsync<RpaParameter, List<RpaParameter>>(async data
            => await data.Where(w => parametersIds.Contains(w.Id)).ToListAsync());
    }

    public async Task UpdateByIdAsync(long parameterId, string value, string? description = null, DataType? type = null)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var param = await db.GetByIdOrThrowAsync<RpaParameter>(parameterId);

            // The base service returns the entity to store. Update is called on that returned
            // entity, not on the loaded one, before the commit.
            db.Update(await _baseService.SetValueToDataAsync(param, value, description, type));
            await db.CommitAsync();
        });
    }

    public async Task UpdateOrCreateByKeyAsync(string key, string value, string? description = null, DataType? type = null)
    {
        // Existence is checked before the transaction opens, as the system master user. This one
        // flag later decides both how param is obtained and whether it is updated or inserted.
        var keyExsist = await _databaseFactory.HasAnyAsync<RpaParameter>(p => p.Key == key, customUser: SystemMasterUser.Create());

        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            RpaParameter param;

            if (keyExsist)
            {
                param = await db.FindOrThrowAsync<RpaParameter>(p => p.Key == key);
            }
            else
            {
                param = new RpaParameter
                {
                    Key = key,
                };
            }

            // A null type falls back to param.Type. An existing row therefore keeps its stored
            // type, while a new row passes whatever Type the fresh entity starts with.
            var result = await _baseService.SetValueToDataAsync(param, value, description, type ?? param.Type);

            if (keyExsist)
            {
                db.Update(result);
            }
            else
            {
                db.Insert(result);
            }

            await db.CommitAsync();
        });
    }
}
