/*
 * Retrieves MailAccountSettings rows with both their Protocols and AccessGroup navigations
 * eager-loaded, then finds one by Id on the caller's query after applying that hook.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class MailAccountSettingsEntitySelector
    : IEntitySelector<MailAccountSettings>
{
    /// <summary>
    /// Both Include calls start from source, so Protocols and AccessGroup are sibling loads, and
    /// clearing the hook leaves both unloaded in GetById results.
    /// </summary>
    public Func<IQueryable<MailAccountSettings>, IIncludableQueryable<MailAccountSettings, object>>? Include { get; set; } = 
        source => source
            .Include(i => i.Protocols)
            .Include(i => i.AccessGroup);

    public IQueryable<MailAccountSettings> GetFullEntityGraph(IQueryable<MailAccountSettings> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<MailAccountSettings?> GetById(long id, IQueryable<MailAccountSettings> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
