/*
 * Matches NuGet dependency rows whose tag id collection contains the tag id captured at
 * construction. ToExpression returns that test as an expression tree.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public sealed class NugetDependenciesListTagFilterSpecification(int tagId) : 
    FilterSpecification<NuGetDependencyCustomQueryResultItem>
{
    private readonly int _tagId = tagId;

    public override Expression<Func<NuGetDependencyCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.TagsId.Contains(_tagId);
    }
}
