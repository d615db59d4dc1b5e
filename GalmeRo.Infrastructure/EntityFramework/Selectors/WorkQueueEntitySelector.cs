/*
 * Shapes WorkQueue queries through a replaceable Include delegate that eager-loads AccessGroup and
 * WorkQueueRobotLicenses. GetById applies that shape and returns the first queue with the given
 * Id, or null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkQueueEntitySelector : IEntitySelector<WorkQueue>
{
    public IQueryable<WorkQueue> GetFullEntityGraph(IQueryable<WorkQueue> query)
    {
        // Setting Include to null makes queries run without eager loading.
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkQueue?> GetById(long id, IQueryable<WorkQueue> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    public Func<IQueryable<WorkQueue>, IIncludableQueryable<WorkQueue, object>> Include { get; set; } = source => source
        .Include(x => x.AccessGroup)
        .Include(i => i.WorkQueueRobotLicenses);
}
