/*
 * Fetches a connected host through an optional Include step. GetById matches on HostId, and
 * Include has no default, so only the host row is loaded unless a caller supplies a graph.
 */
#region Usings

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

#endregion

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ConnectedHostEntitySelector : IEntitySelector<ConnectedHost>
{
    public Func<IQueryable<ConnectedHost>, IIncludableQueryable<ConnectedHost, object>> Include { get; set; }

    public IQueryable<ConnectedHost> GetFullEntityGraph(IQueryable<ConnectedHost> query)
    {
        return Include == null ? query : Include(query);
    }

    /// <summary>
    /// The id parameter is compared with HostId, not an Id column, so callers must pass the host's
    /// identifier. No match gives null.
    /// </summary>
    public async Task<ConnectedHost?> GetById(long id, IQueryable<ConnectedHost> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.HostId == id, cancellationToken);
    }
}
