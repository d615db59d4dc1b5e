/*
 * Matches dependency versions whose version text, creator, license name or any linked author's
 * name contains the search term, using EF Core LIKE joined by OR.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public sealed class DependencyVersionsListSearchTermFilterSpecification : FilterSpecification<DependencyVersion>
{
    private readonly string _searchTerm;

    public DependencyVersionsListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<DependencyVersion, bool>> ToExpression()
    {
        // Term "1.2" becomes "%1.2%", so it matches versions such as "11.2.0". One matching author
        // is enough for the Any clause.
        var pattern = $"%{_searchTerm}%";
        return item =>
            EF.Functions.Like(item.Version, pattern) ||
            EF.Functions.Like(item.CreatedBy, pattern) ||
            (item.License != null && EF.Functions.Like(item.License.Name, pattern)) ||
            item.DependencyVersionsAuthors.Any(p => EF.Functions.Like(p.DependencyAuthor.Name, pattern));
    }
}
