/*
 * Matches data queues whose name or access group name contains the search term, using an EF Core
 * LIKE on "%term%" for each field joined by OR. Null names are tested first and never match.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Processes;

public sealed class DataQueueListSpecifications : FilterSpecification<DataQueue>
{
    private readonly string _searchTerm;

    public DataQueueListSpecifications(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<DataQueue, bool>> ToExpression()
    {
        var pattern = $"%{_searchTerm}%";
        return item =>
            (item.Name != null && EF.Functions.Like(item.Name, pattern)) ||
            (item.AccessGroup.Name != null && EF.Functions.Like(item.AccessGroup.Name, pattern));
    }
}
