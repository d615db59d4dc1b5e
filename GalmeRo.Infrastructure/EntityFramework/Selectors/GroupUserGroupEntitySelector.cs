/*
 * Same lookup pattern for AccessGroupToUserGroup link rows: the optional Include hook is applied
 * first, then the rows are matched on AccessGroupId.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class GroupUserGroupEntitySelector : IEntitySelector<AccessGroupToUserGroup>
{
    public Func<IQueryable<AccessGroupToUserGroup>, IIncludableQueryable<AccessGroupToUserGroup, object>>? Include { get; set; }

    public IQueryable<AccessGroupToUserGroup> GetFullEntityGraph(IQueryable<AccessGroupToUserGroup> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<AccessGroupToUserGroup> GetById(long id, IQueryable<AccessGroupToUserGroup> query, CancellationToken cancellationToken = default)
    {
        // id is compared to AccessGroupId, so for an access group linked to several user groups
        // only the first row returned by the unordered query is given back.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.AccessGroupId == id, cancellationToken);
    }
}
