/*
 * Retrieves IdpProcess rows with their Template eager-loaded, so GetById issues one database query
 * that filters by Id after the Include hook has been applied.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.IDP.Core.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class IdpProcessEntitySelector
    : IEntitySelector<IdpProcess>
{
    /// <summary>
    /// Replacing or clearing this hook changes what later GetFullEntityGraph and GetById calls on
    /// this instance load; with null, Template stays unloaded.
    /// </summary>
    public Func<IQueryable<IdpProcess>, IIncludableQueryable<IdpProcess, object>>? Include { get; set; } = source => source
        .Include(p => p.Template);

    public IQueryable<IdpProcess> GetFullEntityGraph(IQueryable<IdpProcess> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<IdpProcess?> GetById(long id, IQueryable<IdpProcess> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
