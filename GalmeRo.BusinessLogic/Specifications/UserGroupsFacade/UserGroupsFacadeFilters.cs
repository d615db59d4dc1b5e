/*
 * Builds a predicate over user-group list items from the filter's search term. A null or empty
 * term leaves only the EmptyFilterSpecification seed. Any other term adds, with And, a LIKE match
 * on name or description.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.ViewModels.Lists;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Specifications.UserGroupsFacade;

public static class UserGroupsFacadeListFilterExtensions
{
    public static Expression<Func<UserGroupFacadesListItemModel, bool>> ToExpression(this UserGroupsFacadeListFilter filter)
    {
        var specification = ToSpecifications(filter);

        return specification.ToExpression();
    }

    /// <summary>
    /// This is private, so callers outside this class reach it only through ToExpression.
    /// </summary>
    private static FilterSpecification<UserGroupFacadesListItemModel> ToSpecifications(this UserGroupsFacadeListFilter filter)
    {
        FilterSpecification<UserGroupFacadesListItemModel> specification = new EmptyFilterSpecification<UserGroupFacadesListItemModel>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new UserGroupsFacadeListSearchTermFilterSpecification(filter.SearchTerm));
        }

        return specification;
    }
}

public class UserGroupsFacadeListSearchTermFilterSpecification : FilterSpecification<UserGroupFacadesListItemModel>
{
    private readonly string _searchTerm;

    public UserGroupsFacadeListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<UserGroupFacadesListItemModel, bool>> ToExpression()
    {
        // Wrapping the term in % lets LIKE match it anywhere in the text, and a % or _ inside the
        // term is passed on unchanged. EF.Functions.Like only has meaning when an EF Core provider
        // translates the expression.
        var searchPattern = $"%{_searchTerm}%";

        return userGroupItem =>
            EF.Functions.Like(userGroupItem.Name, searchPattern) ||
            EF.Functions.Like(userGroupItem.Description, searchPattern);
    }
}
