/*
 * Search-term specification for the dependency list. A row matches when the term appears anywhere
 * in its name, its last version, any tag name or any author name, tested with SQL LIKE through EF
 * Core.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.ViewModels;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public sealed class DependenciesListSearchTermFilterSpecification : FilterSpecification<DependencyElementViewModel>
{
    private readonly string _searchTerm;
    public DependenciesListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<DependencyElementViewModel, bool>> ToExpression()
    {
        // The % wrapping makes LIKE a substring test; for example, the term "json" gives "%json%".
        // A % or _ inside the term keeps its LIKE wildcard meaning.
        string pattern = "%" + _searchTerm + "%";
        return item => ((item.Name != null && EF.Functions.Like(item.Name, pattern)) ||
                        (EF.Functions.Like(item.LastVersion, pattern)) ||
                        item.TagsNames.Any(p => EF.Functions.Like(p, pattern)) ||
                        item.AuthorsNames.Any(p => EF.Functions.Like(p, pattern)));
    }
}
