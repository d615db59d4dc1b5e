/*
 * Passes a user-role view-model query through Include when a caller has set it. Include starts as
 * null, so by default GetFullEntityGraph returns the same query and nothing is eager-loaded.
 */
using System;
using System.Linq;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AspUserRoleViewModelEntitySelector : IEntitySelector<AspUserRoleViewModel>
{
    public Func<IQueryable<AspUserRoleViewModel>, IIncludableQueryable<AspUserRoleViewModel, object>> Include { get; set; }

    public IQueryable<AspUserRoleViewModel> GetFullEntityGraph(IQueryable<AspUserRoleViewModel> query)
    {
        return Include == null ? query : Include(query);
    }
}
