/*
 * Retrieves IdpQueueItem rows with their File navigation eager-loaded, and looks one up by Id on
 * the caller's query after that Include is applied.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.IDP.Core.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class IdpQueueItemEntitySelector
    : IEntitySelector<IdpQueueItem>
{
    public Func<IQueryable<IdpQueueItem>, IIncludableQueryable<IdpQueueItem, object>>? Include { get; set; } = source => source
        .Include(p => p.File);

    public IQueryable<IdpQueueItem> GetFullEntityGraph(IQueryable<IdpQueueItem> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// Returns null when no row in the widened query matches; with Include set to null, a found
    /// item comes back without its File loaded.
    /// </summary>
    public async Task<IdpQueueItem?> GetById(long id, IQueryable<IdpQueueItem> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
