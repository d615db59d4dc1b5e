/*
 * Builds the predicate for the dependency version list. ToSpecifications starts from an empty
 * specification and uses And to add the version search specification only when a search term is
 * given. ToExpression converts the result into one expression tree. With no search term, the empty
 * specification is returned unchanged.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.ViewModels.Lists;
using System.Linq.Expressions;


namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public static class NugetDependencyVersionsListFilterExtensions
{
    public static Expression<Func<NugetDependencyVersionListItem, bool>> ToExpression(this NugetDependencyVersionListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<NugetDependencyVersionListItem> ToSpecifications(
        this NugetDependencyVersionListFilter filter)
    {
        FilterSpecification<NugetDependencyVersionListItem> filterExpression =
            new EmptyFilterSpecification<NugetDependencyVersionListItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
            filterExpression = filterExpression.And(
                new NugetDependencyVersionsListSearchTermFilterSpecification(filter.SearchTerm));

        return filterExpression;
    }
}
