/*
 * Reads data queues with their AccessGroup eager-loaded, and fetches one by Id. GetById sends the
 * query through GetFullEntityGraph first, so the current Include value decides which navigations
 * are filled. A missing Id gives null.
 */
#region Usings

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

#endregion

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DataQueueEntitySelector : IEntitySelector<DataQueue>
{
    public IQueryable<DataQueue> GetFullEntityGraph(IQueryable<DataQueue> query)
    {
        return Include == null ? query : Include(query);
    }

    public async Task<DataQueue?> GetById(long id, IQueryable<DataQueue> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    /// <summary>
    /// This is the default graph, and it loads only AccessGroup. Assigning a new delegate replaces
    /// it instead of adding to it.
    /// </summary>
    public Func<IQueryable<DataQueue>, IIncludableQueryable<DataQueue, object>> Include { get; set; } = source => source
            .Include(x => x.AccessGroup);
}
