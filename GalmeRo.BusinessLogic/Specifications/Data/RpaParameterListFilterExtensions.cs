/*
 * Builds the predicate for the RPA parameter list. Starting from an empty specification, it uses
 * And to chain on a piece for the search term and for each Data, DataType and AccessGroup fast
 * filter that is present, in that order. ToExpression returns the combined expression tree.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public static class RpaParameterListFilterExtensions
{
    public static Expression<Func<RpaParameter, bool>> ToExpression(this RpaParameterListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<RpaParameter> ToSpecifications(this RpaParameterListFilter filter)
    {
        FilterSpecification<RpaParameter> specification = new EmptyFilterSpecification<RpaParameter>();

        if (!string.IsNullOrEmpty(filter.SearchTerm)) specification = specification.And(new RpaParameterListSearchTermFilterSpecification(filter.SearchTerm));

        // The Data and AccessGroup ids are read as int and widened to long by the constructors
        // they are passed to.
        if (filter.FastFilters.TryGetValue(FilterElements.Data, out int dataId)) specification = specification.And(new RpaParameterListFilterSpecification(dataId));

        if (filter.FastFilters.TryGetValue(FilterElements.DataType, out DataType type)) specification = specification.And(new RpaParameterListDataTypeFilterSpecification(type));

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int accessGroupId)) specification = specification.And(new RpaParameterListGroupFilterSpecification(accessGroupId));

        return specification;
    }
}
