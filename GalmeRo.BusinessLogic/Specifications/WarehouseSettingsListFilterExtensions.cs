/*
 * Builds the filter expression for warehouse settings; only the search term becomes a typed
 * condition, matched against Name through SearchTermLookupSpecification.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class WarehouseSettingsListFilterExtensions
    {
        public static Expression<Func<WarehouseSetting, bool>> ToExpression(
            this WarehouseSettingsListFilter filter) =>
            filter.ToSpecifications().ToExpression();

        /// <summary>
        /// The search term matches the setting name; the other filters go through the custom
        /// filter string.
        /// </summary>
        public static FilterSpecification<WarehouseSetting> ToSpecifications(this WarehouseSettingsListFilter filter)
        {
            FilterSpecification<WarehouseSetting> spec = new EmptyFilterSpecification<WarehouseSetting>();

            // This guard repeats the check inside SearchTermLookupSpecification, which turns an
            // empty term into a condition that is always true.
            if (!string.IsNullOrEmpty(filter.SearchTerm))
                spec = spec.And(new SearchTermLookupSpecification<WarehouseSetting>(filter.SearchTerm));

            return spec;
        }
    }
}
