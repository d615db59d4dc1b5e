/*
 * Keeps RPA parameters whose Type has the same numeric value as the given DataType; both sides are
 * cast to int before they are compared.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class RpaParameterListDataTypeFilterSpecification : FilterSpecification<RpaParameter>
{
    private readonly DataType _dataType;

    public RpaParameterListDataTypeFilterSpecification(DataType dataType)
    {
        _dataType = dataType;
    }

    public override Expression<Func<RpaParameter, bool>> ToExpression()
    {
        return item => (int)item.Type == (int)_dataType;
    }
}
