/*
 * Limits license utilization rows to those whose start time falls within a recent window chosen by
 * a Period value. The window is measured back from the provider's current time. That time is read
 * once per ToExpression call, so each built expression keeps a fixed cutoff.
 */
using GalmeRo.Common.Models.Enums;
using Master.Common;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.LicenseUtilization;

public sealed class LicenseUtilizationPeriodFilterSpecification : FilterSpecification<LicenseUtilizationCustomQueryResultItem>
{
    private readonly Period _period;
    private readonly IDateTimeProvider _dateTimeProvider;

    public LicenseUtilizationPeriodFilterSpecification(
        Period period,
        IDateTimeProvider dateTimeProvider)
    {
        _period = period;
        _dateTimeProvider = dateTimeProvider;
    }

    public override Expression<Func<LicenseUtilizationCustomQueryResultItem, bool>> ToExpression()
    {
        // The time is captured once. For Period.Day at 12:00, the cutoff is 12:00 on the previous
        // day and stays that way for the returned expression.
        var currentDateTime = _dateTimeProvider.Now;

        if (_period == Period.Hour)
            return license => license.UtilizeStartTime >= currentDateTime.AddHours(-1);

        if (_period == Period.Day)
            return license => license.UtilizeStartTime >=
                              currentDateTime.AddDays(-1);

        if (_period == Period.Week)
            return license => license.UtilizeStartTime >=
                              currentDateTime.AddDays(-7);

        if (_period == Period.Last30days)
            return license => license.UtilizeStartTime >=
                              currentDateTime.AddDays(-30);

        // Any other Period value gives a condition that every start time up to DateTime.MaxValue
        // meets, so no time window applies.
        return license => license.UtilizeStartTime <= DateTime.MaxValue;
    }
}
