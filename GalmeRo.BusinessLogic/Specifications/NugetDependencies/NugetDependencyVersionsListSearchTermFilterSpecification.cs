/*
 * Matches dependency versions whose version, license or any author contains the search term, using
 * LIKE with the term wrapped in %. Nothing is lowered here, so case handling follows the
 * database's own comparison rules. The nullable license is checked for null first.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.ViewModels.Lists;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public sealed class NugetDependencyVersionsListSearchTermFilterSpecification(string searchTerm) : 
    FilterSpecification<NugetDependencyVersionListItem>
{
    private readonly string _searchTerm = searchTerm;

    public override Expression<Func<NugetDependencyVersionListItem, bool>> ToExpression()
    {
        var likePattern = $"%{_searchTerm}%";

        return 
            item => EF.Functions.Like(item.Version, likePattern) || 
                    (item.License != null && EF.Functions.Like(item.License, likePattern)) ||
                    item.Authors.Any(p => EF.Functions.Like(p, likePattern));
    }
}
