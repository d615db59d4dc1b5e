/*
 * Matches NuGet dependency rows whose author id collection contains the author id captured at
 * construction, so a dependency with several authors matches on any one of them.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public sealed class NugetDependenciesListAuthorFilterSpecification(int authorId) : 
    FilterSpecification<NuGetDependencyCustomQueryResultItem>
{
    private readonly int _authorId = authorId;

    public override Expression<Func<NuGetDependencyCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.AuthorsId.Contains(_authorId);
    }
}
