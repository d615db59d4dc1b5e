/*
 * Shapes queries for ScheduleDefinition rows so that their Schedulers collection is loaded too,
 * and finds one definition by Id through the same query with the include applied.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ScheduleTypeEntitySelector : IEntitySelector<ScheduleDefinition>
{
    public Func<IQueryable<ScheduleDefinition>, IIncludableQueryable<ScheduleDefinition, object>> Include { get; set; } =
        source => source.Include(x => x.Schedulers);

    public async Task<ScheduleDefinition> GetById(long id, IQueryable<ScheduleDefinition> query, CancellationToken cancellationToken = default)
    {
        // When no definition has this Id, the call gives the default value instead of throwing, so
        // callers must check the result.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    public IQueryable<ScheduleDefinition> GetFullEntityGraph(IQueryable<ScheduleDefinition> query)
    {
        // A caller that sets Include to null gets plain definitions, with Schedulers left
        // unloaded.
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }
}
