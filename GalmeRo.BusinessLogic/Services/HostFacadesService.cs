/*
 * Loads the HostFacade whose own Id equals the given host id, with its Host and AccessGroup
 * navigations included, through QuerySingleOrThrowAsync.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public class HostFacadesService : IHostFacadesService
{
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;

    public HostFacadesService(IMasterDatabaseFactory masterDatabaseFactory)
    {
        _masterDatabaseFactory = masterDatabaseFactory;
    }

    public async Task<HostFacade> GetByHostIdAsync(long hostId)
    {
        // The filter compares the facade's Id, not a separate host key, with hostId.
        return await _masterDatabaseFactory.QuerySingleOrThrowAsync<HostFacade>(async query =>
            await query.FirstOrDefaultAsync(f => f.Id == hostId),
            QueryInclude<HostFacade>.Define(x =>
                x.Include(i => i.Host)
                .Include(i => i.AccessGroup)));
    }
}
