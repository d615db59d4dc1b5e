/*
 * Turns a DependencyListFilter into one predicate over DependencyElementViewModel rows.
 * ToSpecifications starts from an EmptyFilterSpecification and chains an And for each criterion
 * the filter carries: a non-empty search term, then author, tag and file type fast filters.
 * ToExpression renders that combined specification as one expression tree. A criterion the filter
 * lacks adds nothing to the chain.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public static class DependenciesListFilterExtensions
{
    public static Expression<Func<DependencyElementViewModel, bool>> ToExpression(this DependencyListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<DependencyElementViewModel> ToSpecifications(this DependencyListFilter filter)
    {
        // Seed value, so that each optional criterion below can be joined with And whether or not
        // an earlier one was added.
        FilterSpecification<DependencyElementViewModel> spec = new EmptyFilterSpecification<DependencyElementViewModel>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            spec = spec.And(new DependenciesListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // A key absent from FastFilters leaves that criterion out. The same holds for tag and file
        // type below.
        if (filter.FastFilters.TryGetValue(FilterElements.DependencyAuthor, out int authorId))
        {
            spec = spec.And(new DependenciesListAuthorFilterSpecification(authorId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.DependencyTag, out int tagId))
        {
            spec = spec.And(new DependenciesListTagFilterSpecification(tagId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.DependencyType, out FileType fileType))
        {
            spec = spec.And(new DependenciesListFileTypeFilterSpecification(fileType));
        }

        return spec;
    }
}
