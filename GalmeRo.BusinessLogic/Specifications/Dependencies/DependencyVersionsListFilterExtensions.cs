/*
 * Builds the predicate for the dependency version list. Starting from an empty specification, it
 * uses And to add a search piece for a non-empty term, plus license and author pieces when those
 * fast filters yield int ids. If nothing is set, the empty specification is returned unchanged.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public static class DependencyVersionsListFilterExtensions
{
    /// <summary>
    /// Shortcut for callers that need only the expression tree of the combined specification.
    /// </summary>
    public static Expression<Func<DependencyVersion, bool>> ToExpression(this DependencyVersionListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<DependencyVersion> ToSpecifications(this DependencyVersionListFilter filter)
    {
        FilterSpecification<DependencyVersion> specification = new EmptyFilterSpecification<DependencyVersion>();
        if (!string.IsNullOrEmpty(filter.SearchTerm)) specification = specification.And(new DependencyVersionsListSearchTermFilterSpecification(filter.SearchTerm));

        if (filter.FastFilters.TryGetValue(FilterElements.DependencyLicense, out int licenseId))
            specification = specification.And(new DependencyVersionsListLicenseFilterSpecification(licenseId));

        if (filter.FastFilters.TryGetValue(FilterElements.DependencyAuthor, out int authorId))
            specification = specification.And(new DependencyVersionsListAuthorFilterSpecification(authorId));

        return specification;
    }
}
