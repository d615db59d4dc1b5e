/*
 * Loads a NugetLicense by Id from the caller's query. The Include delegate, null unless a caller
 * assigns one, can add navigations before the lookup runs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.NuGetServer.Core.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class NugetLicenseEntitySelector : IEntitySelector<NugetLicense>
{
    public Func<IQueryable<NugetLicense>, IIncludableQueryable<NugetLicense, object>>? Include { get; set; }

    public IQueryable<NugetLicense> GetFullEntityGraph(IQueryable<NugetLicense> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// The token is handed to FirstOrDefaultAsync, so cancelling aborts the database call and the
    /// awaited task ends with an OperationCanceledException.
    /// </summary>
    public async Task<NugetLicense?> GetById(long id, IQueryable<NugetLicense> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
             .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
