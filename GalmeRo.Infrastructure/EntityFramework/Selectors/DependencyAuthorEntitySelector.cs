/*
 * Fetches DependencyAuthor rows by Id, first passing the caller's query through the optional
 * Include hook so any related data named there is eager-loaded.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DependencyAuthorEntitySelector : IEntitySelector<DependencyAuthor>
{
    /// <summary>
    /// Null by default, so the query is used unchanged until a caller assigns a hook.
    /// </summary>
    public Func<IQueryable<DependencyAuthor>, IIncludableQueryable<DependencyAuthor, object>>? Include { get; set; }

    public IQueryable<DependencyAuthor> GetFullEntityGraph(IQueryable<DependencyAuthor> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<DependencyAuthor> GetById(long id, IQueryable<DependencyAuthor> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
