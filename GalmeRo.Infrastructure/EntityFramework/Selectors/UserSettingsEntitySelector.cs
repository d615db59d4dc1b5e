/*
 * Resolves UserSettings rows by Id. The caller's query first passes through GetFullEntityGraph, so
 * any Include callback assigned at runtime shapes the single-row lookup.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class UserSettingsEntitySelector : IEntitySelector<UserSettings>
{
    /// <summary>
    /// Starts null, which leaves queries unchanged.
    /// </summary>
    public Func<IQueryable<UserSettings>, IIncludableQueryable<UserSettings, object>>? Include { get; set; } =
        null;

    public IQueryable<UserSettings> GetFullEntityGraph(IQueryable<UserSettings> query)
    {
        // With no callback, the same query instance is returned untouched.
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<UserSettings?> GetById(long id, IQueryable<UserSettings> query, CancellationToken cancellationToken = default)
    {
        // Executes the composed query and yields null when no row has that Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
