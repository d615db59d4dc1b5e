/*
 * Retrieves IdpTemplate rows with their TemplateLanguages collection eager-loaded by default, and
 * finds one by Id on the caller's query after that.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Idp.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class IdpTemplateEntitySelector
    : IEntitySelector<IdpTemplate>
{
    /// <summary>
    /// The hook wraps whatever query is passed in, so earlier Where clauses on that query stay in
    /// force; a null hook skips loading the collection.
    /// </summary>
    public Func<IQueryable<IdpTemplate>, IIncludableQueryable<IdpTemplate, object>>? Include { get; set; } = (source) => source
        .Include(p => p.TemplateLanguages);

    public IQueryable<IdpTemplate> GetFullEntityGraph(IQueryable<IdpTemplate> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<IdpTemplate?> GetById(long id, IQueryable<IdpTemplate> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
