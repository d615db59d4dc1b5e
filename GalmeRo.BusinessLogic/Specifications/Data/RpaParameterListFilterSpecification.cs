/*
 * Keeps RPA parameters whose own Id equals the id given to the constructor, which the list filter
 * fills from its Data fast filter.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class RpaParameterListFilterSpecification : FilterSpecification<RpaParameter>
{
    private readonly long _dataId;

    public RpaParameterListFilterSpecification(long dataId)
    {
        _dataId = dataId;
    }

    public override Expression<Func<RpaParameter, bool>> ToExpression()
    {
        return item => item.Id == _dataId;
    }
}
