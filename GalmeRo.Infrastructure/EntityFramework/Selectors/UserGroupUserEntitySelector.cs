/*
 * Shapes UserGroupUser queries by applying an optional Include callback before filtering. GetById
 * sends the caller's query through GetFullEntityGraph, so any eager loading set on Include also
 * applies to the lookup.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class UserGroupUserEntitySelector : IEntitySelector<UserGroupUser>
{
    /// <summary>
    /// Null by default, so no navigation properties are eager-loaded until a caller assigns a
    /// callback.
    /// </summary>
    public Func<IQueryable<UserGroupUser>, IIncludableQueryable<UserGroupUser, object>>? Include { get; set; } =
        null;

    public IQueryable<UserGroupUser> GetFullEntityGraph(IQueryable<UserGroupUser> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<UserGroupUser?> GetById(long id, IQueryable<UserGroupUser> query, CancellationToken cancellationToken = default)
    {
        // The id is compared with UserGroupId, so the result is the first row for that group, or
        // null when none match.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(ugu => ugu.UserGroupId == id, cancellationToken);
    }
}
