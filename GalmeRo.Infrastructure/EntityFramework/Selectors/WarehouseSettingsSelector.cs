/*
 * Looks up WarehouseSetting rows by Id. GetById first passes the query through GetFullEntityGraph,
 * which applies the settable Include callback when one is present and otherwise leaves the query
 * as is.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WarehouseSettingsSelector : IEntitySelector<WarehouseSetting>
{
    /// <summary>
    /// Null unless a caller sets it, so no related data is loaded by default.
    /// </summary>
    public Func<IQueryable<WarehouseSetting>, IIncludableQueryable<WarehouseSetting, object>>? Include { get; set; } =
        null;

    public IQueryable<WarehouseSetting> GetFullEntityGraph(IQueryable<WarehouseSetting> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WarehouseSetting?> GetById(long id, IQueryable<WarehouseSetting> query, CancellationToken cancellationToken = default)
    {
        // Executes the composed query and yields null when no row has the given Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
