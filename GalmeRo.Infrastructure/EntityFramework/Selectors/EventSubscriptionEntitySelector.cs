/*
 * Returns EventSubscription rows by Id with CustomEventType and AccessGroup eager-loaded, unless
 * the Include hook is replaced or cleared.
 */
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class EventSubscriptionEntitySelector : IEntitySelector<EventSubscription>
{
    public Func<IQueryable<EventSubscription>, IIncludableQueryable<EventSubscription, object>>? Include { get; set; } = source => source
        .Include(x => x.CustomEventType)
        .Include(x => x.AccessGroup);

    public IQueryable<EventSubscription> GetFullEntityGraph(IQueryable<EventSubscription> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<EventSubscription> GetById(long id, IQueryable<EventSubscription> query, CancellationToken cancellationToken = default)
    {
        // Filters the already-included query, so the matching subscription comes back with both
        // navigations filled, or null if no row has the Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
