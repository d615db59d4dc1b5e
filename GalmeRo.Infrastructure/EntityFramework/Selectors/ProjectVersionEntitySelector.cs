/*
 * Returns an RpaProjectVersion by Id with its owning Project and its Setting eager-loaded by
 * default. GetById filters after GetFullEntityGraph has applied the Include delegate, so both
 * navigations come from the same query.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ProjectVersionEntitySelector : IEntitySelector<RpaProjectVersion>
{
    /// <summary>
    /// Nullable and preset: assigning null makes GetFullEntityGraph return the query untouched, so
    /// later lookups load the version row alone.
    /// </summary>
    public Func<IQueryable<RpaProjectVersion>, IIncludableQueryable<RpaProjectVersion, object>>? Include { get; set; } = source => source
        .Include(x => x.Project)
        .Include(x => x.Setting);

    public IQueryable<RpaProjectVersion> GetFullEntityGraph(IQueryable<RpaProjectVersion> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<RpaProjectVersion?> GetById(long id, IQueryable<RpaProjectVersion> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
    }
}
