/*
 * Resolves DependencyVersion rows by Id with Dependency, Setting, License and authors eager-loaded
 * by default through the Include property at the bottom of the class.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DependencyVersionsEntitySelector : IEntitySelector<DependencyVersion>
{
    public IQueryable<DependencyVersion> GetFullEntityGraph(IQueryable<DependencyVersion> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// The return type is nullable because FirstOrDefaultAsync yields null when no version matches
    /// the Id.
    /// </summary>
    public async Task<DependencyVersion?> GetById(long id, IQueryable<DependencyVersion> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
    }

    /// <summary>
    /// ThenInclude walks from each DependencyVersionsAuthors link to its DependencyAuthor, and the
    /// following Include starts again at the root, so License is loaded on the version, not on the
    /// author.
    /// </summary>
    public Func<IQueryable<DependencyVersion>, IIncludableQueryable<DependencyVersion, object>> Include { get; set; } = source => source
        .Include(x => x.Dependency)
        .Include(x => x.Setting)
        .Include(p => p.DependencyVersionsAuthors)
        .ThenInclude(p => p.DependencyAuthor)
        .Include(p => p.License);
}
