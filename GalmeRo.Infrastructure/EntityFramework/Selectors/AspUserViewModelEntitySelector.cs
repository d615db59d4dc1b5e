/*
 * GetFullEntityGraph applies Include to a user view-model query if it is set, and otherwise
 * returns the query as given. Include has no default value, so no navigation is loaded unless a
 * caller assigns one.
 */
using System;
using System.Linq;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AspUserViewModelEntitySelector : IEntitySelector<AspUserViewModel>
{
    public Func<IQueryable<AspUserViewModel>, IIncludableQueryable<AspUserViewModel, object>> Include { get; set; }

    public IQueryable<AspUserViewModel> GetFullEntityGraph(IQueryable<AspUserViewModel> query)
    {
        return Include == null ? query : Include(query);
    }
}
