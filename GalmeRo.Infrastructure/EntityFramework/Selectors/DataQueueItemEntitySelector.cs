/*
 * Reads data queue items with their attachment files and their parent queue eager-loaded, plus
 * that queue's access group. GetById applies this graph before filtering on Id and returns null
 * when no item matches.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DataQueueItemEntitySelector : IEntitySelector<DataQueueItem>
{
    public IQueryable<DataQueueItem> GetFullEntityGraph(IQueryable<DataQueueItem> query)
    {
        return Include == null ? query : Include(query);
    }

    public async Task<DataQueueItem?> GetById(long id, IQueryable<DataQueueItem> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    /// <summary>
    /// ThenInclude follows from Queue, so it loads the queue's AccessGroup, not one on the item
    /// itself. Replacing the delegate drops all three navigations unless the new one lists them
    /// again.
    /// </summary>
    public Func<IQueryable<DataQueueItem>, IIncludableQueryable<DataQueueItem, object>> Include { get; set; } = source => source
            .Include(x => x.AttachmentFiles)
            .Include(x => x.Queue)
            .ThenInclude(x => x.AccessGroup);
}
