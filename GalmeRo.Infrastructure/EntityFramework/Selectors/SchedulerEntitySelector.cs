/*
 * Shapes queries for schedulers so that each one comes with its WorkDefinition and
 * ScheduleDefinition, and finds one scheduler by Id after those includes are applied.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class SchedulerEntitySelector : IEntitySelector<Scheduler>
{
    public Func<IQueryable<Scheduler>, IIncludableQueryable<Scheduler, object>> Include { get; set; } =
        source => source.Include(x => x.WorkDefinition).Include(x => x.ScheduleDefinition);

    public async Task<Scheduler> GetById(long id, IQueryable<Scheduler> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    public IQueryable<Scheduler> GetFullEntityGraph(IQueryable<Scheduler> query)
    {
        // If the public setter has set Include to null, eager loading is skipped and the caller's
        // query is returned as given.
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }
}
