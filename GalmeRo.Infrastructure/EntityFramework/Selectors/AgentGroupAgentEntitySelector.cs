using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

/// <summary>
/// Looks up AgentGroupAgent link rows through an optional Include hook. The hook has no default, so
/// no related data is loaded unless a caller sets one.
/// </summary>
internal sealed class AgentGroupAgentEntitySelector : IEntitySelector<AgentGroupAgent>
{
    public Func<IQueryable<AgentGroupAgent>, IIncludableQueryable<AgentGroupAgent, object>>? Include { get; set; }
    
    public IQueryable<AgentGroupAgent> GetFullEntityGraph(IQueryable<AgentGroupAgent> query)
    {
        if (Include is null)
        {
            return query;
        }
        return Include(query);
    }

    public async Task<AgentGroupAgent?> GetById(long id, IQueryable<AgentGroupAgent> query, CancellationToken cancellationToken = default)
    {
        // The id is matched against AgentGroupId. With several rows in one group, the row returned
        // depends on database order, since no ordering is applied.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.AgentGroupId == id, cancellationToken);
    }
}
