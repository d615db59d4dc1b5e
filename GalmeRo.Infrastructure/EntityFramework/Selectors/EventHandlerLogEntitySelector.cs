/*
 * Loads EventHandlerLog rows by Id together with their EventLog and EventSubscription, which the
 * default Include hook adds to any query passed through GetFullEntityGraph.
 */
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class EventHandlerLogEntitySelector : IEntitySelector<EventHandlerLog>
{
    /// <summary>
    /// Settable: assigning null makes GetFullEntityGraph return the plain query, and assigning
    /// another hook replaces both default includes rather than adding to them.
    /// </summary>
    public Func<IQueryable<EventHandlerLog>, IIncludableQueryable<EventHandlerLog, object>>? Include { get; set; } = source => source
                                                                                                                                .Include(x => x.EventLog)
                                                                                                                                .Include(x => x.EventSubscription);

    public IQueryable<EventHandlerLog> GetFullEntityGraph(IQueryable<EventHandlerLog> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<EventHandlerLog> GetById(long id, IQueryable<EventHandlerLog> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
