/*
 * Retrieves LicenseUtilization rows with their RobotLicense navigation eager-loaded and finds one
 * by Id; the Include hook is settable, so callers may change or clear what gets loaded.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class LicenseUtilizationEntitySelector
    : IEntitySelector<LicenseUtilization>
{
    public Func<IQueryable<LicenseUtilization>, IIncludableQueryable<LicenseUtilization, object>>? Include { get; set; } = source => source
        .Include(x => x.RobotLicense);

    public IQueryable<LicenseUtilization> GetFullEntityGraph(IQueryable<LicenseUtilization> query)
    {
        if (Include is null)
        {
            return query;
        }

        var includedQuery = Include(query);
        return includedQuery;
    }

    public async Task<LicenseUtilization?> GetById(long id, IQueryable<LicenseUtilization> query, CancellationToken cancellationToken = default)
    {
        // The Id filter is appended after Include, so one query fetches the row and its
        // RobotLicense, and result is null when no row matches.
        var result = await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);

        return result;
    }    
}
