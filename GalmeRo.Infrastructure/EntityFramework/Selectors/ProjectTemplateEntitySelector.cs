/*
 * Loads an RpaProjectTemplate by Id with its active version, all template versions and its access
 * group eager-loaded. The caller's query is widened by the Include delegate in GetFullEntityGraph
 * and then filtered on Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ProjectTemplateEntitySelector : IEntitySelector<RpaProjectTemplate>
{
    public IQueryable<RpaProjectTemplate> GetFullEntityGraph(IQueryable<RpaProjectTemplate> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<RpaProjectTemplate?> GetById(long id, IQueryable<RpaProjectTemplate> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    /// <summary>
    /// Only these three navigations are loaded, one level deep; nothing under ActiveVersion is
    /// included. Replacing the delegate changes what every later lookup on this instance returns.
    /// </summary>
    public Func<IQueryable<RpaProjectTemplate>, IIncludableQueryable<RpaProjectTemplate, object>> Include { get; set; } = source => source
        .Include(x => x.ActiveVersion)
        .Include(x => x.TemplateVersions)
        .Include(x => x.AccessGroup);
}
