/*
 * Keeps dependency list rows whose TagsId collection contains the tag id given to the constructor.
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

public sealed class DependenciesListTagFilterSpecification : FilterSpecification<DependencyElementViewModel>
{
    private readonly int _tagId;
    public DependenciesListTagFilterSpecification(int tagId)
    {
        _tagId = tagId;
    }
    public override Expression<Func<DependencyElementViewModel, bool>> ToExpression()
    {
        // A row matches when any one of its tags has this id; a row with no tags never matches.
        return item => item.TagsId.Contains(_tagId);
    }
}
