/*
 * Fetches MailAccountSettingsProtocol rows by Id through an Include hook that starts null, so by
 * default the caller's query is used as given.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class MailAccountSettingsProtocolEntitySelector
    : IEntitySelector<MailAccountSettingsProtocol>
{
    public Func<IQueryable<MailAccountSettingsProtocol>, IIncludableQueryable<MailAccountSettingsProtocol, object>>? Include { get; set; }

    public IQueryable<MailAccountSettingsProtocol> GetFullEntityGraph(IQueryable<MailAccountSettingsProtocol> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<MailAccountSettingsProtocol?> GetById(long id, IQueryable<MailAccountSettingsProtocol> query, CancellationToken cancellationToken = default)
    {
        // Returns null when nothing matches, and the lookup keeps any filters the caller already
        // put on the query, so a scoped query can keep rows out of this lookup.
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
