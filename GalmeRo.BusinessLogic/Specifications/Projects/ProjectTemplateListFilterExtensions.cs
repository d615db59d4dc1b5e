/*
 * Builds the combined predicate for the project list from its filter and the current user.
 * ToSpecifications starts from an empty specification and uses And to add a search term match, an
 * author match and an access group match, each when supplied. It then always adds the privacy rule
 * for the user, followed by an optional privacy flag filter. ToExpression converts the result into
 * one expression tree.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public static class ProjectTemplateListFilterExtensions
{
    public static Expression<Func<ProjectCustomQueryResultItem, bool>> ToExpression(this ProjectListFilter filter,
        IMasterUser user)
    {
        return filter.ToSpecifications(user).ToExpression();
    }

    public static FilterSpecification<ProjectCustomQueryResultItem> ToSpecifications(this ProjectListFilter filter,
        IMasterUser user)
    {
        FilterSpecification<ProjectCustomQueryResultItem> filterExpression =
            new EmptyFilterSpecification<ProjectCustomQueryResultItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            filterExpression = filterExpression.And(new ProjectListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // An author entry that is present but null adds no author filter.
        if (filter.FastFilters.TryGetValue(FilterElements.UserModel, out string? userId) &&
            userId != null)
        {
            filterExpression = filterExpression.And(new ProjectListAuthorFilterSpecification(userId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int groupId))
        {
            filterExpression = filterExpression.And(new ProjectListGroupFilterSpecification(groupId));
        }

        // This rule is added unconditionally, so other users' private projects stay hidden from
        // non-admins whatever the other filters say.
        filterExpression = filterExpression.And(new ProjectListPrivateItemCommonFilterSpecification(user));

        // When IsPrivate is set, results shrink to the user's own projects with that privacy flag,
        // even for an admin.
        if (filter.FastFilters.TryGetValue(FilterElements.IsPrivate, out bool isPrivate))
        {
            filterExpression = filterExpression.And(
                new ProjectListPrivateItemFilterSpecification(isPrivate, user));
        }

        return filterExpression;
    }
}
