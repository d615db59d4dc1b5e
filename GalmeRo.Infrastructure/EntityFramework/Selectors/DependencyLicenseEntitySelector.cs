/*
 * GetFullEntityGraph runs the optional Include hook over the query, and GetById filters the result
 * down to one DependencyLicense by Id.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DependencyLicenseEntitySelector : IEntitySelector<DependencyLicense>
{
    public Func<IQueryable<DependencyLicense>, IIncludableQueryable<DependencyLicense, object>>? Include { get; set; }

    public IQueryable<DependencyLicense> GetFullEntityGraph(IQueryable<DependencyLicense> query)
    {
        if (Include == null)
        {
            return query;
        }

        IQueryable<DependencyLicense> source = Include(query);
        return source;
    }

    public async Task<DependencyLicense> GetById(long id, IQueryable<DependencyLicense> query, CancellationToken cancellationToken = default)
    {
        // FirstOrDefaultAsync gives null when no license has this Id, so callers must expect null
        // even though the declared return type is non-nullable.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
