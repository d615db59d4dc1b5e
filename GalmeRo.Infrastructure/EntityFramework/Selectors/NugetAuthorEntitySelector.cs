/*
 * Retrieves a NugetAuthor by Id, optionally shaping the caller's query with the Include delegate
 * first. No delegate is set by default, so the author is returned without related data.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.NuGetServer.Core.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class NugetAuthorEntitySelector : IEntitySelector<NugetAuthor>
{
    public Func<IQueryable<NugetAuthor>, IIncludableQueryable<NugetAuthor, object>>? Include { get; set; }

    /// <summary>
    /// The delegate wraps whatever query arrives, so filters the caller added beforehand still
    /// apply to the result.
    /// </summary>
    public IQueryable<NugetAuthor> GetFullEntityGraph(IQueryable<NugetAuthor> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<NugetAuthor?> GetById(long id, IQueryable<NugetAuthor> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
             .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
