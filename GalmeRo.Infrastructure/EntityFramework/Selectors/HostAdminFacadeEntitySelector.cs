/*
 * Fetches HostAdminFacade rows by Id after an optional eager-load step from the Include hook.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class HostAdminFacadeEntitySelector : IEntitySelector<HostAdminFacade>
{
    public Func<IQueryable<HostAdminFacade>, IIncludableQueryable<HostAdminFacade, object>>? Include { get; set; }

    public IQueryable<HostAdminFacade> GetFullEntityGraph(IQueryable<HostAdminFacade> query)
    {
        // Reassigns the query parameter instead of returning early, with the same result: the
        // hooked query when Include is set, and the original query otherwise.
        if (Include != null)
        {
            query = Include(query);
        }

        return query;
    }

    public async Task<HostAdminFacade> GetById(long id, IQueryable<HostAdminFacade> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
