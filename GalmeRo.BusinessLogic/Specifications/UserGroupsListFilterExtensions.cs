/*
 * Turns a user group list filter into an expression over user group list rows, adding a
 * name-or-description LIKE search only when a term is given.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications;

/// <summary>
/// User groups can only be narrowed by search term; with none, all groups pass.
/// </summary>
public static class UserGroupsListFilterExtensions
{
    public static Expression<Func<UserGroupListItemModel, bool>> ToExpression(this UserGroupsListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<UserGroupListItemModel> ToSpecifications(this UserGroupsListFilter filter)
    {
        // Empty seed; the search term is the only condition that can be chained onto it.
        FilterSpecification<UserGroupListItemModel> specification = new EmptyFilterSpecification<UserGroupListItemModel>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new UserGroupsListSearchTermFilterSpecification(filter.SearchTerm));
        }

        return specification;
    }
}

/// <summary>
/// Matches groups whose name or description contains the search term.
/// </summary>
public sealed class UserGroupsListSearchTermFilterSpecification : FilterSpecification<UserGroupListItemModel>
{
    private readonly string _searchTerm;

    public UserGroupsListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<UserGroupListItemModel, bool>> ToExpression()
    {
        // For "ops" both columns are tested against "%ops%", and a group matches if either
        // contains it.
        var searchPattern = $"%{_searchTerm}%";

        // In SQL a null Description makes its LIKE unknown rather than true, so such a group can
        // match only through its name.
        return userGroupItem =>
            EF.Functions.Like(userGroupItem.Name, searchPattern) ||
            EF.Functions.Like(userGroupItem.Description, searchPattern);
    }
}
