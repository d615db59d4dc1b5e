/*
 * Looks up AccessGroupToAgentGroup link rows, optionally widened by the Include hook, by the
 * access group's id rather than by an Id of the link itself.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class GroupAgentGroupEntitySelector : IEntitySelector<AccessGroupToAgentGroup>
{
    public Func<IQueryable<AccessGroupToAgentGroup>, IIncludableQueryable<AccessGroupToAgentGroup, object>>? Include { get; set; }

    public IQueryable<AccessGroupToAgentGroup> GetFullEntityGraph(IQueryable<AccessGroupToAgentGroup> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<AccessGroupToAgentGroup> GetById(long id, IQueryable<AccessGroupToAgentGroup> query, CancellationToken cancellationToken = default)
    {
        // Several links can share one AccessGroupId and no ordering is applied, so which of them
        // comes back is up to the database; null if there are none.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.AccessGroupId == id, cancellationToken);
    }
}
