/*
 * Looks up audit-log entries by Id, with an optional Include step applied first. Include starts as
 * null, so GetById normally adds no eager loading, and it returns null when no row matches.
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

public class AuditLogEntitySelector : IEntitySelector<AuditLog>
{
    public Func<IQueryable<AuditLog>, IIncludableQueryable<AuditLog, object>> Include { get; set; }

    public IQueryable<AuditLog> GetFullEntityGraph(IQueryable<AuditLog> query)
    {
        return Include == null ? query : Include(query);
    }

    /// <summary>
    /// The Id filter is added after GetFullEntityGraph, so any Include a caller has set is part of
    /// the single database query.
    /// </summary>
    public async Task<AuditLog?> GetById(long id, IQueryable<AuditLog> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
