/*
 * Keeps roles whose NormalizedName is present and contains the search term after ToUpper, so the
 * case of the term does not matter as long as NormalizedName holds upper-case text.
 */
using System.Linq.Expressions;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Specifications.Roles;

public sealed class RolesListSearchTermFilterSpecification : FilterSpecification<MasterAppRole>

{
    private readonly string _searchTerm;

    public RolesListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<MasterAppRole, bool>> ToExpression()
    {
        var loweredSearchParam = _searchTerm.ToUpper();
        return identityRole => identityRole.NormalizedName != null && identityRole.NormalizedName.Contains(loweredSearchParam);
    }

}
