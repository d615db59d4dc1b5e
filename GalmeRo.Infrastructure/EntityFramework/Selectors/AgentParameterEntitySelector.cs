/*
 * Reads agent parameters with their RpaParameter and Agent navigations eager-loaded, and fetches
 * one by Id. GetById sends the query through GetFullEntityGraph first, so whatever Include holds
 * at call time decides what comes back with the row.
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

public class AgentParameterEntitySelector : IEntitySelector<AgentParameter>
{
    public IQueryable<AgentParameter> GetFullEntityGraph(IQueryable<AgentParameter> query)
    {
        return Include == null ? query : Include(query);
    }

    public async Task<AgentParameter?> GetById(long id, IQueryable<AgentParameter> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    /// <summary>
    /// This is the default graph. Replacing it changes what both methods load, and setting it to
    /// null leaves the query unchanged.
    /// </summary>
    public Func<IQueryable<AgentParameter>, IIncludableQueryable<AgentParameter, object>> Include { get; set; } = source => source
            .Include(x => x.RpaParameter)
            .Include(x => x.Agent);
}
