/*
 * Offers only query shaping for WorkDefinitionAgentsViewModel. GetFullEntityGraph returns the
 * query untouched unless a caller has assigned an Include callback, in which case the callback's
 * result replaces it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkDefinitionAgentsViewModelEntitySelector : IEntitySelector<WorkDefinitionAgentsViewModel>
{
    /// <summary>
    /// Null by default, so the view model is queried without related data.
    /// </summary>
    public Func<IQueryable<WorkDefinitionAgentsViewModel>, IIncludableQueryable<WorkDefinitionAgentsViewModel, object>>? Include { get; set; } =
        null;

    public IQueryable<WorkDefinitionAgentsViewModel> GetFullEntityGraph(IQueryable<WorkDefinitionAgentsViewModel> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }
}
