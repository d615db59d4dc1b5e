/*
 * Applies Include, when it is set, to a connected-agents view-model query. With Include left null,
 * which is its starting value, GetFullEntityGraph returns the incoming query untouched and loads
 * no related data.
 */
using System;
using System.Linq;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ConnectedAgentsViewModelEntitySelector : IEntitySelector<ConnectedAgentsViewModel>
{
    public Func<IQueryable<ConnectedAgentsViewModel>, IIncludableQueryable<ConnectedAgentsViewModel, object>> Include { get; set; }

    public IQueryable<ConnectedAgentsViewModel> GetFullEntityGraph(IQueryable<ConnectedAgentsViewModel> query)
    {
        return Include == null ? query : Include(query);
    }
}
