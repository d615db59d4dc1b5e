/*
 * Fetches a MasterLicense by Id from a caller-supplied query. The optional Include delegate is
 * applied before the Id filter, so related data it names arrives with the matching row in a single
 * query.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class MasterLicenseEntitySelector : IEntitySelector<MasterLicense>
{
    /// <summary>
    /// Null by default, so only the MasterLicense row itself is loaded unless a caller assigns
    /// navigations to eager-load.
    /// </summary>
    public Func<IQueryable<MasterLicense>, IIncludableQueryable<MasterLicense, object>>? Include { get; set; }

    public IQueryable<MasterLicense> GetFullEntityGraph(IQueryable<MasterLicense> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<MasterLicense?> GetById(long id, IQueryable<MasterLicense> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
             .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
