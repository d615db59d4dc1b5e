/*
 * Supplies the query for Last10WorkItemsByWorkDefinitionViewModel rows and adds related data only
 * when a caller assigns an Include hook; running the query is left to the caller.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class Last10WorkItemsByWorkDefinitionViewModelEntitySelector
    : IEntitySelector<Last10WorkItemsByWorkDefinitionViewModel>
{
    public Func<IQueryable<Last10WorkItemsByWorkDefinitionViewModel>, IIncludableQueryable<Last10WorkItemsByWorkDefinitionViewModel, object>>? Include { get; set; }

    public IQueryable<Last10WorkItemsByWorkDefinitionViewModel> GetFullEntityGraph(IQueryable<Last10WorkItemsByWorkDefinitionViewModel> query)
    {
        if (Include is null)
        {
            // Include starts null, so by default the caller's query comes back unchanged.
            return query;
        }

        return Include(query);
    }
}
