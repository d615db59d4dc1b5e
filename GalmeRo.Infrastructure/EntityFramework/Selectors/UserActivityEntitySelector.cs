/*
 * Looks up UserActivity rows by Id. Include starts null, so no related data is loaded unless a
 * caller sets a delegate before calling GetById or GetFullEntityGraph.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class UserActivityEntitySelector : IEntitySelector<UserActivity>
{
    public Func<IQueryable<UserActivity>, IIncludableQueryable<UserActivity, object>> Include { get; set; }

    public IQueryable<UserActivity> GetFullEntityGraph(IQueryable<UserActivity> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// FirstOrDefaultAsync returns the default value, null for a class entity, when nothing
    /// matches.
    /// </summary>
    public async Task<UserActivity> GetById(long id, IQueryable<UserActivity> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
