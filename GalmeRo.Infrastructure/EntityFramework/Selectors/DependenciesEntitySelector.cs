/*
 * Fetches dependencies by Id with their tags and versions eager-loaded. GetById always passes the
 * query through GetFullEntityGraph, so the Include delegate controls which related rows come back
 * with each dependency.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DependenciesEntitySelector : IEntitySelector<Dependency>
{
    public IQueryable<Dependency> GetFullEntityGraph(IQueryable<Dependency> query)
    {
        return Include == null ? query : Include(query);
    }

    public async Task<Dependency?> GetById(long id, IQueryable<Dependency> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
    }

    /// <summary>
    /// ThenInclude follows each DependenciesTags entry to its DependencyTag. Versions is then
    /// included again from the dependency itself. Setting this to null loads the dependency row
    /// alone.
    /// </summary>
    public Func<IQueryable<Dependency>, IIncludableQueryable<Dependency, object>> Include { get; set; } = source => source
            .Include(x => x.DependenciesTags).ThenInclude(p => p.DependencyTag)
            .Include(x => x.Versions);
}
