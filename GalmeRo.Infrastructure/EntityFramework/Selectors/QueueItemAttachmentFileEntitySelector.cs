/*
 * Shapes queries for queue item attachment files so that each file's Setting is loaded with it,
 * and finds one file by Id. GetById passes the caller's query through GetFullEntityGraph before it
 * filters. Whatever Include delegate is set at call time therefore decides what gets loaded.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class QueueItemAttachmentFileEntitySelector : IEntitySelector<DataQueueItemAttachmentFile>
{
    public Func<IQueryable<DataQueueItemAttachmentFile>, IIncludableQueryable<DataQueueItemAttachmentFile, object>> Include { get; set; } =
        source => source.Include(x => x.Setting);

    public async Task<DataQueueItemAttachmentFile> GetById(long id, IQueryable<DataQueueItemAttachmentFile> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    public IQueryable<DataQueueItemAttachmentFile> GetFullEntityGraph(IQueryable<DataQueueItemAttachmentFile> query)
    {
        // A null delegate, which the public setter allows, leaves the query untouched and Setting
        // unloaded.
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }
}
