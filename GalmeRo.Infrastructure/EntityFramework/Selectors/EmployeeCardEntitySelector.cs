/*
 * Gives EmployeeCard queries an optional eager-load step: GetFullEntityGraph returns the query
 * unchanged while Include is null and otherwise returns what the hook builds.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class EmployeeCardEntitySelector : IEntitySelector<EmployeeCard>
{
    /// <summary>
    /// Has no default hook, so nothing related is loaded unless a caller sets one.
    /// </summary>
    public Func<IQueryable<EmployeeCard>, IIncludableQueryable<EmployeeCard, object>>? Include { get; set; }

    public IQueryable<EmployeeCard> GetFullEntityGraph(IQueryable<EmployeeCard> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    [Obsolete("Пока что метод не используется, т.к. у карточки нет цифрового id")]
    public Task<EmployeeCard> GetById(long id, IQueryable<EmployeeCard> query, CancellationToken cancellationToken = default)
    {
        throw new NotImplementedException();
    }
}
