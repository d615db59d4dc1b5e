/*
 * Looks up AdminHistory rows by Id through an optional Include hook. The hook has no default, so
 * related data is loaded only if a caller sets it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AdminHistoryEntitySelector : IEntitySelector<AdminHistory>
{
    public Func<IQueryable<AdminHistory>, IIncludableQueryable<AdminHistory, object>>? Include { get; set; }

    public IQueryable<AdminHistory> GetFullEntityGraph(IQueryable<AdminHistory> query)
    {
        if (Include is null)
        {
            return query;
        }
        return Include(query);
    }

    public async Task<AdminHistory?> GetById(long id, IQueryable<AdminHistory> query, CancellationToken cancellationToken = default)
    {
        // Yields null when no row has the given Id; any filters already on the passed query stay
        // in force.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
