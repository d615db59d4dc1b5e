/*
 * Shapes queries for user groups so that their UserGroupUsers and UserGroupAdmins collections are
 * loaded, and finds one group by Id through that query.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class UserGroupEntitySelector : IEntitySelector<UserGroup>
{
    public Func<IQueryable<UserGroup>, IIncludableQueryable<UserGroup, object>> Include { get; set; } =
        source => source.Include(p => p.UserGroupUsers).Include(p => p.UserGroupAdmins);

    public IQueryable<UserGroup> GetFullEntityGraph(IQueryable<UserGroup> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<UserGroup> GetById(long id, IQueryable<UserGroup> query, CancellationToken cancellationToken = default)
    {
        // Returns the default value, null for a class entity, when no group has this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
