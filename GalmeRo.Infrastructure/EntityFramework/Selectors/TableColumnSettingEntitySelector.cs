/*
 * Looks up TableColumnSetting rows by Id. Include starts null, so GetFullEntityGraph hands back
 * the query as given and no navigation is loaded unless a delegate is assigned first.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class TableColumnSettingEntitySelector : IEntitySelector<TableColumnSetting>
{
    public Func<IQueryable<TableColumnSetting>, IIncludableQueryable<TableColumnSetting, object>> Include { get; set; }

    public IQueryable<TableColumnSetting> GetFullEntityGraph(IQueryable<TableColumnSetting> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// Returns the default value, null for a class entity, when no row has this Id.
    /// </summary>
    public async Task<TableColumnSetting> GetById(long id, IQueryable<TableColumnSetting> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
