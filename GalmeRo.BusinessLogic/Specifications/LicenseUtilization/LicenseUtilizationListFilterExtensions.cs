/*
 * Turns a license utilization list filter into one combined predicate. ToSpecifications starts
 * from an empty specification and uses And to add a period filter and a license id filter, each
 * only when its fast filter entry exists. ToExpression converts that result into a single
 * expression tree. The date provider is passed through to the period specification, which reads
 * the current time when its expression is built.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using Master.Common;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.LicenseUtilization;

public static class LicenseUtilizationListFilterExtensions
{
    public static Expression<Func<LicenseUtilizationCustomQueryResultItem, bool>> ToExpression(this LicenseUtilizationListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        return filter.ToSpecifications(dateTimeProvider).ToExpression();
    }

    public static FilterSpecification<LicenseUtilizationCustomQueryResultItem> ToSpecifications(this LicenseUtilizationListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        FilterSpecification<LicenseUtilizationCustomQueryResultItem> filterExpression =
            new EmptyFilterSpecification<LicenseUtilizationCustomQueryResultItem>();

        // If neither entry is present, the empty specification is returned unchanged.
        if (filter.FastFilters.TryGetValue(FilterElements.Period, out Period period))
        {
            filterExpression = filterExpression.And(new LicenseUtilizationPeriodFilterSpecification(period, dateTimeProvider));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.LicenseName, out int robotLicenseId))
        {
            filterExpression = filterExpression.And(new LicenseUtilizationLicenseNameFilterSpecification(robotLicenseId));
        }

        return filterExpression;
    }
}
