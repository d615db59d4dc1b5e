/*
 * Fetches EventLog rows by Id with their CustomEventType and HandlerLogs, plus each handler log's
 * subscription, through the default Include hook.
 */
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class EventLogEntitySelector : IEntitySelector<EventLog>
{
    /// <summary>
    /// ThenInclude applies to the HandlerLogs collection, so the EventSubscription of every handler
    /// log is loaded, not a subscription on the event itself.
    /// </summary>
    public Func<IQueryable<EventLog>, IIncludableQueryable<EventLog, object>>? Include { get; set; } = source => source
        .Include(x => x.CustomEventType)
        .Include(x => x.HandlerLogs)
        .ThenInclude(h => h.EventSubscription);

    public IQueryable<EventLog> GetFullEntityGraph(IQueryable<EventLog> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<EventLog?> GetById(long id, IQueryable<EventLog> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
