/*
 * Shapes WorkQueueRobotLicense queries to eager-load both ends of the link, WorkQueue and
 * RobotLicense, through a replaceable Include delegate. GetById applies it and returns the first
 * match by Id, or null when none exists.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class WorkQueueRobotLicenseEntitySelector : IEntitySelector<WorkQueueRobotLicense>
{
    public IQueryable<WorkQueueRobotLicense> GetFullEntityGraph(IQueryable<WorkQueueRobotLicense> query)
    {
        if (Include == null)
        {
            return query;
        }

        var ret = Include(query);
        return ret;
    }

    public async Task<WorkQueueRobotLicense?> GetById(long id, IQueryable<WorkQueueRobotLicense> query, CancellationToken cancellationToken = default)
    {
        var e = await GetFullEntityGraph(query).FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
        return e;
    }

    /// <summary>
    /// Callers may replace this delegate to load a different graph, or set it to null to skip eager
    /// loading.
    /// </summary>
    public Func<IQueryable<WorkQueueRobotLicense>, IIncludableQueryable<WorkQueueRobotLicense, object>> Include { get; set; } = source => source
        .Include(x => x.WorkQueue)
        .Include(x => x.RobotLicense);
}
