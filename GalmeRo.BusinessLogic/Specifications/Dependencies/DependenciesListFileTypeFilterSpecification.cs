/*
 * Keeps dependency list rows whose FileType equals the FileType given to the constructor.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public sealed class DependenciesListFileTypeFilterSpecification : FilterSpecification<DependencyElementViewModel>
{
    private readonly FileType _fileType;
    public DependenciesListFileTypeFilterSpecification(FileType fileType)
    {
        _fileType = fileType;
    }

    public override Expression<Func<DependencyElementViewModel, bool>> ToExpression()
    {
        // Both sides are cast to int, so rows are matched by the enum's numeric value rather than
        // by the enum type.
        return item => (int)item.FileType == (int)_fileType;
    }
}
