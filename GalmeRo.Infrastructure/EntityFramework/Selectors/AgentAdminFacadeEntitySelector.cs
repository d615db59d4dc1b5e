/*
 * Looks up AgentAdminFacade rows by Id through an optional Include hook. With no default hook,
 * entities come back without related data unless a caller assigns one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AgentAdminFacadeEntitySelector : IEntitySelector<AgentAdminFacade>
{
    public Func<IQueryable<AgentAdminFacade>, IIncludableQueryable<AgentAdminFacade, object>>? Include { get; set; }
    
    public IQueryable<AgentAdminFacade> GetFullEntityGraph(IQueryable<AgentAdminFacade> query)
    {
        if (Include is not null)
        {
            query = Include(query);
        }
        return query;
    }

    /// <summary>
    /// A row excluded by filters already on the passed query yields null here, just like a missing
    /// Id.
    /// </summary>
    public async Task<AgentAdminFacade?> GetById(long id, IQueryable<AgentAdminFacade> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
