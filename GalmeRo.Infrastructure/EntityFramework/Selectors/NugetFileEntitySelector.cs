/*
 * Finds a NugetFile by Id on a supplied query. GetById calls GetFullEntityGraph before filtering,
 * so any includes assigned to the delegate shape the one query sent when the result is awaited.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.NuGetServer.Core.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal class NugetFileEntitySelector : IEntitySelector<NugetFile>
{
    public Func<IQueryable<NugetFile>, IIncludableQueryable<NugetFile, object>>? Include { get; set; }

    /// <summary>
    /// Yields null if no file matches; the Id filter runs against the already widened query.
    /// </summary>
    public async Task<NugetFile?> GetById(long id, IQueryable<NugetFile> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(p => p.Id == id, cancellationToken);
    }

    public IQueryable<NugetFile> GetFullEntityGraph(IQueryable<NugetFile> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }
}
