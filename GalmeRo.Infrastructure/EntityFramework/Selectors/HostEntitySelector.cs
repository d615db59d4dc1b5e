/*
 * Looks up Host rows through Entity Framework Core, optionally widening a caller-supplied query
 * with a settable Include hook before fetching one row by Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class HostEntitySelector
    : IEntitySelector<Host>
{
    public Func<IQueryable<Host>, IIncludableQueryable<Host, object>>? Include { get; set; }

    public IQueryable<Host> GetFullEntityGraph(IQueryable<Host> query)
    {
        if (Include is null)
        {
            return query;
        }

        // Include starts null here, so related data is loaded only after a caller assigns a hook.
        return Include(query);
    }

    public async Task<Host?> GetById(long id, IQueryable<Host> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
