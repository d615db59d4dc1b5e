/*
 * Shapes queries for RPA parameters so that their AccessGroup and AgentParameter come with them,
 * and finds one parameter by Id, filtering after the includes are applied.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class RpaParameterEntitySelector : IEntitySelector<RpaParameter>
{
    public Func<IQueryable<RpaParameter>, IIncludableQueryable<RpaParameter, object>> Include { get; set; } =
        source => source.Include(x => x.AccessGroup).Include(x => x.AgentParameter);

    public IQueryable<RpaParameter> GetFullEntityGraph(IQueryable<RpaParameter> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<RpaParameter> GetById(long id, IQueryable<RpaParameter> query, CancellationToken cancellationToken = default)
    {
        // Returns the default value, null for a class entity, when no row has this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
