/*
 * Retrieves IdpTemplateSample rows along with their Template and, through it, that template's
 * TemplateLanguages, then finds one by Id on the widened query.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Idp.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class IdpTemplateSampleEntitySelector
    : IEntitySelector<IdpTemplateSample>
{
    /// <summary>
    /// ThenInclude hangs off the Template include, so the languages load as part of that Template,
    /// and one result carries the sample, its template and the template's languages.
    /// </summary>
    public Func<IQueryable<IdpTemplateSample>, IIncludableQueryable<IdpTemplateSample, object>>? Include { get; set; } = (source) => source
        .Include(p => p.Template)
        .ThenInclude(p => p.TemplateLanguages);

    public IQueryable<IdpTemplateSample> GetFullEntityGraph(IQueryable<IdpTemplateSample> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<IdpTemplateSample?> GetById(long id, IQueryable<IdpTemplateSample> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
