/*
 * Reads custom event types with their AccessGroup and Subscriptions eager-loaded, and fetches one
 * by Id. GetById always goes through GetFullEntityGraph, so changing Include changes what every
 * lookup returns.
 */
#region Usings

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.EventHandling.Core.Data.Models;

#endregion

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class CustomEventTypeEntitySelector : IEntitySelector<CustomEventType>
{
    /// <summary>
    /// This is the default graph. The delegate must end in an Include or ThenInclude call to match
    /// the IIncludableQueryable return type. Setting it to null skips eager loading altogether.
    /// </summary>
    public Func<IQueryable<CustomEventType>, IIncludableQueryable<CustomEventType, object>> Include { get; set; } = source => source
            .Include(x => x.AccessGroup)
            .Include(x => x.Subscriptions);

    public IQueryable<CustomEventType> GetFullEntityGraph(IQueryable<CustomEventType> query)
    {
        return Include == null ? query : Include(query);
    }

    public async Task<CustomEventType?> GetById(long id, IQueryable<CustomEventType> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
