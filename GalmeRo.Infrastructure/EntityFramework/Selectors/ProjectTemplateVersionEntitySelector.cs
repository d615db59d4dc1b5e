/*
 * Finds an RpaProjectTemplateVersion by Id and, by default, brings along its parent
 * ProjectTemplate and its Setting. GetFullEntityGraph applies the Include delegate to the caller's
 * query, then GetById filters on Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ProjectTemplateVersionEntitySelector : IEntitySelector<RpaProjectTemplateVersion>
{
    public IQueryable<RpaProjectTemplateVersion> GetFullEntityGraph(IQueryable<RpaProjectTemplateVersion> query)
    {
        if (Include == null)
        {
            return query;
        }
        return Include(query);
    }

    public async Task<RpaProjectTemplateVersion?> GetById(long id, IQueryable<RpaProjectTemplateVersion> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
    }

    /// <summary>
    /// Without these includes, ProjectTemplate and Setting stay unloaded on the returned version
    /// unless lazy loading is configured elsewhere.
    /// </summary>
    public Func<IQueryable<RpaProjectTemplateVersion>, IIncludableQueryable<RpaProjectTemplateVersion, object>> Include { get; set; } = source =>
        source.Include(x => x.ProjectTemplate)
        .Include(x => x.Setting);
}
