/*
 * Matches NuGet dependency rows where the search term appears, ignoring case, in the name,
 * description, last version, any tag name or any author name. The nullable name and description
 * are checked for null before they are lowered.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public sealed class NugetDependenciesListSearchTermFilterSpecification(string searchTerm) : 
    FilterSpecification<NuGetDependencyCustomQueryResultItem>
{
    private readonly string _searchTerm = searchTerm;

    public override Expression<Func<NuGetDependencyCustomQueryResultItem, bool>> ToExpression()
    {
        // For the term "Json" the pattern is "%Json%". It is lowered to "%json%" inside the query
        // so it matches the lowered columns.
        var likePattern = $"%{_searchTerm}%";

        return item =>
            (item.Name != null && EF.Functions.Like(item.Name.ToLower(), likePattern.ToLower())) ||
            (item.Description != null && EF.Functions.Like(item.Description.ToLower(), likePattern.ToLower())) ||
            EF.Functions.Like(item.LastVersion.ToLower(), likePattern.ToLower()) ||
            item.TagsNames.Any(p => EF.Functions.Like(p.ToLower(), likePattern.ToLower())) ||
            item.AuthorsNames.Any(p => EF.Functions.Like(p.ToLower(), likePattern.ToLower()));
    }
}
