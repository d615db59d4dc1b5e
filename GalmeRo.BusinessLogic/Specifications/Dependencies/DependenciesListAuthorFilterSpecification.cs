/*
 * Keeps dependency list rows whose AuthorsId collection contains the author id given to the
 * constructor.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using System.Linq;
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public sealed class DependenciesListAuthorFilterSpecification : FilterSpecification<DependencyElementViewModel>
{
    private readonly int _authorId;
    public DependenciesListAuthorFilterSpecification(int authorId)
    {
        _authorId = authorId;
    }

    public override Expression<Func<DependencyElementViewModel, bool>> ToExpression()
    {
        // A row with several authors matches when any one of them has this id; a row with no
        // authors never matches.
        return item => item.AuthorsId.Contains(_authorId);
    }
}
