/*
 * Supplies the query for LastWorkItemsByWorkDefinitionViewModel rows and adds related data only
 * when a caller assigns an Include hook; running the query is left to the caller.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class LastWorkItemsByWorkDefinitionViewModelEntitySelector
    : IEntitySelector<LastWorkItemsByWorkDefinitionViewModel>
{
    public Func<IQueryable<LastWorkItemsByWorkDefinitionViewModel>, IIncludableQueryable<LastWorkItemsByWorkDefinitionViewModel, object>>? Include { get; set; }

    public IQueryable<LastWorkItemsByWorkDefinitionViewModel> GetFullEntityGraph(IQueryable<LastWorkItemsByWorkDefinitionViewModel> query)
    {
        if (Include is null)
        {
            // Include starts null, so by default the caller's query comes back unchanged.
            return query;
        }

        return Include(query);
    }
}
