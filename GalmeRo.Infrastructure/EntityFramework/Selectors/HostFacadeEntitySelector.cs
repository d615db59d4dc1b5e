/*
 * Loads HostFacade rows together with their Host and AccessGroup navigations by default, and
 * GetById runs the Id filter on the query that GetFullEntityGraph has already widened.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class HostFacadeEntitySelector
    : IEntitySelector<HostFacade>
{
    /// <summary>
    /// Setting this to null makes GetFullEntityGraph return the query unchanged, so GetById then
    /// returns a facade without its Host or AccessGroup loaded.
    /// </summary>
    public Func<IQueryable<HostFacade>, IIncludableQueryable<HostFacade, object>>? Include { get; set; } =
        (source) => source
            .Include(x => x.Host)
            .Include(x => x.AccessGroup);

    public IQueryable<HostFacade> GetFullEntityGraph(IQueryable<HostFacade> query)
    {
        if (Include is not null)
        {
            query = Include(query);
        }

        return query;
    }

    public async Task<HostFacade?> GetById(long id, IQueryable<HostFacade> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
