/*
 * Fetches IdpLanguageOption rows by Id through Entity Framework Core, and the entity graph step
 * leaves the caller's query as it is.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Idp.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class IdpLanguageOptionEntitySelector
    : IEntitySelector<IdpLanguageOption>
{
    public Func<IQueryable<IdpLanguageOption>, IIncludableQueryable<IdpLanguageOption, object>>? Include { get; set; }

    public IQueryable<IdpLanguageOption> GetFullEntityGraph(IQueryable<IdpLanguageOption> query)
    {
        // Any filtering or ordering already on the incoming query carries through to GetById,
        // which adds only the Id match.
        return query;
    }

    public async Task<IdpLanguageOption?> GetById(long id, IQueryable<IdpLanguageOption> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
