/*
 * Shapes queries for table settings so that their ColumnSettings collection comes with them, and
 * finds one TableSettings row by Id through that query.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class TableSettingsEntitySelector : IEntitySelector<TableSettings>
{
    public Func<IQueryable<TableSettings>, IIncludableQueryable<TableSettings, object>> Include { get; set; } =
        source => source.Include(x => x.ColumnSettings);

    public IQueryable<TableSettings> GetFullEntityGraph(IQueryable<TableSettings> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<TableSettings> GetById(long id, IQueryable<TableSettings> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
