/*
 * Builds the combined predicate for the NuGet dependency list. ToSpecifications starts from an
 * empty specification and uses And to add a text search when a search term is given. It then adds
 * author and tag filters when their fast filter entries hold values. ToExpression converts the
 * combined result into one expression tree.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public static class NugetDependenciesListFilterExtensions
{
    public static Expression<Func<NuGetDependencyCustomQueryResultItem, bool>> ToExpression(this NugetDependencyListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<NuGetDependencyCustomQueryResultItem> ToSpecifications(this NugetDependencyListFilter filter)
    {
        FilterSpecification<NuGetDependencyCustomQueryResultItem> filterExpression =
            new EmptyFilterSpecification<NuGetDependencyCustomQueryResultItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            filterExpression = filterExpression.And(new NugetDependenciesListSearchTermFilterSpecification(filter.SearchTerm));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.NugetAuthor, out int authorId))
        {
            filterExpression = filterExpression.And(new NugetDependenciesListAuthorFilterSpecification(authorId));
        }

        // Author and tag filters are both joined with And, so when both are set a dependency must
        // have that author and also that tag.
        if (filter.FastFilters.TryGetValue(FilterElements.NugetTag, out int tagsId))
        {
            filterExpression = filterExpression.And(new NugetDependenciesListTagFilterSpecification(tagsId));
        }

        return filterExpression;
    }
}
