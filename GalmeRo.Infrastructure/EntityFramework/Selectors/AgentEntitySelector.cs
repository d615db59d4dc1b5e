/*
 * Looks up Agent rows by Id through an optional Include hook. Without a hook the query passes
 * through unchanged.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AgentEntitySelector : IEntitySelector<Agent>
{
    public Func<IQueryable<Agent>, IIncludableQueryable<Agent, object>>? Include { get; set; }
    
    public IQueryable<Agent> GetFullEntityGraph(IQueryable<Agent> query)
    {
        if (Include is not null)
        {
            query = Include(query);
        }
        return query;
    }

    public async Task<Agent?> GetById(long id, IQueryable<Agent> query, CancellationToken cancellationToken = default)
    {
        // FirstOrDefaultAsync gives null when no Agent in the passed query has this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
