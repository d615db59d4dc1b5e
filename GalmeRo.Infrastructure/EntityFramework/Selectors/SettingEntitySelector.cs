/*
 * Looks up Setting rows by Id through a query that loads no related data unless a caller first
 * assigns Include.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class SettingEntitySelector : IEntitySelector<Setting>
{
    /// <summary>
    /// It has no initial value, so it starts null and GetFullEntityGraph returns the query
    /// unchanged. Once a delegate is assigned, it applies to every later call on this instance.
    /// </summary>
    public Func<IQueryable<Setting>, IIncludableQueryable<Setting, object>> Include { get; set; }

    public IQueryable<Setting> GetFullEntityGraph(IQueryable<Setting> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<Setting> GetById(long id, IQueryable<Setting> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
