/*
 * Builds the role list filter: when a search term is present, it adds a search term specification
 * to the empty specification through And. ToExpression then turns the result into a predicate over
 * MasterAppRole.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.Roles;

public static class RolesListFilterExtensions
{
    public static Expression<Func<MasterAppRole, bool>> ToExpression(this RolesListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<MasterAppRole> ToSpecifications(this RolesListFilter filter)
    {
        FilterSpecification<MasterAppRole> specification = new EmptyFilterSpecification<MasterAppRole>();
        if (!String.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new RolesListSearchTermFilterSpecification(filter.SearchTerm));
        }
        return specification;
    }

}
