/*
 * Matches RPA parameters whose key, value or access group name contains the search term, using EF
 * Core LIKE joined by OR.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class RpaParameterListSearchTermFilterSpecification : FilterSpecification<RpaParameter>
{
    private readonly string _searchTerm;

    public RpaParameterListSearchTermFilterSpecification(string searchTerm)
    {
        // The % wrapping is done once here, so _searchTerm already holds the pattern: "api" is
        // stored as "%api%".
        _searchTerm = $"%{searchTerm}%";
    }

    public override Expression<Func<RpaParameter, bool>> ToExpression()
    {
        return item =>
            (item.Key != null && EF.Functions.Like(item.Key, _searchTerm)) ||
            (item.Value != null && EF.Functions.Like(item.Value, _searchTerm)) ||
            (item.AccessGroup.Name != null && EF.Functions.Like(item.AccessGroup.Name, _searchTerm));
    }
}
