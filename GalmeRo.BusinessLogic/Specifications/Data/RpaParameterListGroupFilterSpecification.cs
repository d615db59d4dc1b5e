/*
 * Keeps RPA parameters of one access group by comparing AccessGroupId with the long id captured at
 * construction.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class RpaParameterListGroupFilterSpecification : FilterSpecification<RpaParameter>
{
    private readonly long _accessGroupId;

    public RpaParameterListGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<RpaParameter, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}
