/*
 * Returns a NugetTag by Id from the supplied query, first applying the Include delegate when one
 * is assigned. Out of the box no navigations are loaded.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.NuGetServer.Core.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class NugetTagEntitySelector : IEntitySelector<NugetTag>
{
    public Func<IQueryable<NugetTag>, IIncludableQueryable<NugetTag, object>>? Include { get; set; }

    public IQueryable<NugetTag> GetFullEntityGraph(IQueryable<NugetTag> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// Null when nothing matches; the Include step runs before the Id predicate.
    /// </summary>
    public async Task<NugetTag?> GetById(long id, IQueryable<NugetTag> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
             .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
