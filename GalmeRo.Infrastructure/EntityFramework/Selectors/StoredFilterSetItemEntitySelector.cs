/*
 * Looks up StoredFilterSetItem rows by Id. The class is public and Include starts null, so related
 * data is loaded only after a caller assigns a delegate.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class StoredFilterSetItemEntitySelector : IEntitySelector<StoredFilterSetItem>
{
    public Func<IQueryable<StoredFilterSetItem>, IIncludableQueryable<StoredFilterSetItem, object>> Include { get; set; }

    /// <summary>
    /// While Include is null, the caller's query passes through untouched. It stays deferred until
    /// FirstOrDefaultAsync or an enumeration runs it.
    /// </summary>
    public IQueryable<StoredFilterSetItem> GetFullEntityGraph(IQueryable<StoredFilterSetItem> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<StoredFilterSetItem> GetById(long id, IQueryable<StoredFilterSetItem> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
