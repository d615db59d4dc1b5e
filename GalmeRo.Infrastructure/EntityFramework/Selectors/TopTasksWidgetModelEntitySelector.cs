/*
 * Looks up TopTasksWidgetModel rows by Id. Include has no initial value, so GetFullEntityGraph
 * passes the query through unchanged until a caller assigns a delegate, and GetById then filters
 * that query by Id.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class TopTasksWidgetModelEntitySelector : IEntitySelector<TopTasksWidgetModel>
{
    public Func<IQueryable<TopTasksWidgetModel>, IIncludableQueryable<TopTasksWidgetModel, object>> Include { get; set; }

    public IQueryable<TopTasksWidgetModel> GetFullEntityGraph(IQueryable<TopTasksWidgetModel> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<TopTasksWidgetModel> GetById(long id, IQueryable<TopTasksWidgetModel> query, CancellationToken cancellationToken = default)
    {
        // Gives the default value, null for a class entity, rather than throwing when no row has
        // this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
