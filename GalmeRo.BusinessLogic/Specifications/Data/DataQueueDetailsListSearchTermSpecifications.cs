/*
 * Matches data queue items whose id, comment, error details or error comment contains the search
 * term, using EF Core LIKE patterns joined by OR.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListSearchTermSpecifications : FilterSpecification<DataQueueItemModel>
{
    private readonly string _searchTerm;

    public DataQueueDetailsListSearchTermSpecifications(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        // The id is converted to text so that digits can match inside it: term "12" matches Id 312
        // or 1205. The three text fields are null-checked before LIKE.
        var pattern = $"%{_searchTerm}%";
        return item =>
            EF.Functions.Like(item.Id.ToString(), pattern) ||
            (item.Comment != null && EF.Functions.Like(item.Comment, pattern)) ||
            (item.ErrorDetails != null && EF.Functions.Like(item.ErrorDetails, pattern)) ||
            (item.ErrorComment != null && EF.Functions.Like(item.ErrorComment, pattern));
    }
}
