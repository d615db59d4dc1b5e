/*
 * Looks up DetailedAgent rows by Id. The query first passes through an optional Include hook,
 * which has no default, so no related data is loaded until one is set.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AgentDetailedEntitySelector : IEntitySelector<DetailedAgent>
{
    public Func<IQueryable<DetailedAgent>, IIncludableQueryable<DetailedAgent, object>>? Include { get; set; }
    
    public IQueryable<DetailedAgent> GetFullEntityGraph(IQueryable<DetailedAgent> query)
    {
        if (Include is not null)
        {
            query = Include(query);
        }
        return query;
    }

    public async Task<DetailedAgent?> GetById(long id, IQueryable<DetailedAgent> query, CancellationToken cancellationToken = default)
    {
        // Null when no row matches; earlier filters on the passed query are kept.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
