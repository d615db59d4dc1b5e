/*
 * Shapes queries for user group admin rows so that each one comes with its UserGroup, and looks
 * one up by the id of its user group.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class UserGroupAdminEntitySelector : IEntitySelector<UserGroupAdmin>
{
    public Func<IQueryable<UserGroupAdmin>, IIncludableQueryable<UserGroupAdmin, object>> Include { get; set; } =
        source => source.Include(x => x.UserGroup);

    public IQueryable<UserGroupAdmin> GetFullEntityGraph(IQueryable<UserGroupAdmin> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// The id is matched against UserGroupId. For id 5 the call returns the first admin row of user
    /// group 5 in the query's order, or the default value if that group has no admin rows.
    /// </summary>
    public async Task<UserGroupAdmin> GetById(long id, IQueryable<UserGroupAdmin> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(uga => uga.UserGroupId == id, cancellationToken);
    }
}
