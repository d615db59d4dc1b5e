/*
 * Retrieves an RpaProject by Id together with its active version, that version's project and
 * setting, all project versions and the access group. GetById sends the caller's query through
 * GetFullEntityGraph before filtering, so the whole graph arrives from one query.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class ProjectEntitySelector : IEntitySelector<RpaProject>
{
    public IQueryable<RpaProject> GetFullEntityGraph(IQueryable<RpaProject> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<RpaProject?> GetById(long id, IQueryable<RpaProject> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    /// <summary>
    /// ActiveVersion is included twice because each ThenInclude follows a single branch; the pair
    /// loads both its Project and its Setting. ProjectVersions and AccessGroup are then added at
    /// the top level.
    /// </summary>
    public Func<IQueryable<RpaProject>, IIncludableQueryable<RpaProject, object>> Include { get; set; } = source => source
        .Include(x => x.ActiveVersion)
        .ThenInclude(x => x.Project)
        .Include(x => x.ActiveVersion)
        .ThenInclude(x => x.Setting)
        .Include(x => x.ProjectVersions)
        .Include(x => x.AccessGroup);
}
