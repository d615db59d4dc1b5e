/*
 * Fetches a PersonalAccessToken by Id from a query the caller provides. The optional Include
 * delegate is applied first, so any navigations it lists come back loaded with the token.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.NuGetServer.Core.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal class PersonalAccessTokenSelector : IEntitySelector<PersonalAccessToken>
{
    /// <summary>
    /// Left null, so a token comes back without navigations unless a caller sets this before
    /// calling GetById or GetFullEntityGraph.
    /// </summary>
    public Func<IQueryable<PersonalAccessToken>, IIncludableQueryable<PersonalAccessToken, object>>? Include { get; set; }

    public async Task<PersonalAccessToken?> GetById(long id, IQueryable<PersonalAccessToken> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(p => p.Id == id, cancellationToken);
    }

    public IQueryable<PersonalAccessToken> GetFullEntityGraph(IQueryable<PersonalAccessToken> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }
}
