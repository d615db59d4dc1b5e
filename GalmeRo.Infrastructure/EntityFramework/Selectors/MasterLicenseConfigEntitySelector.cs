/*
 * Looks up a MasterLicenseConfig by Id on a query the caller passes in. If the Include delegate is
 * set, it first widens that query so the navigations it names load in the same database round
 * trip. With no delegate, the query passes through unchanged.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class MasterLicenseConfigEntitySelector : IEntitySelector<MasterLicenseConfig>
{
    public Func<IQueryable<MasterLicenseConfig>, IIncludableQueryable<MasterLicenseConfig, object>>? Include { get; set; }

    public IQueryable<MasterLicenseConfig> GetFullEntityGraph(IQueryable<MasterLicenseConfig> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// Returns null when no row has this Id. The caller's query keeps any filters or tracking
    /// options already applied to it.
    /// </summary>
    public async Task<MasterLicenseConfig?> GetById(long id, IQueryable<MasterLicenseConfig> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
             .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
