using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

/// <summary>
/// Looks up AgentGroup rows by Id through an optional Include hook. The hook has no default, so the
/// query passes through unchanged unless one is assigned.
/// </summary>
internal sealed class AgentGroupEntitySelector : IEntitySelector<AgentGroup>
{
    public Func<IQueryable<AgentGroup>, IIncludableQueryable<AgentGroup, object>>? Include { get; set; }
    
    public IQueryable<AgentGroup> GetFullEntityGraph(IQueryable<AgentGroup> query)
    {
        if (Include is null)
        {
            return query;
        }
        return Include(query);
    }

    public async Task<AgentGroup?> GetById(long id, IQueryable<AgentGroup> query, CancellationToken cancellationToken = default)
    {
        // Yields null when no group in the passed query has this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
