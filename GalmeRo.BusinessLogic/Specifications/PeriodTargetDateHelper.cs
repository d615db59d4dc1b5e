using System;
using Master.Common;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// Turns a period choice into the moment it starts. Periods are rolling windows back from now:
    /// Day is the last 24 hours and Last30days the last 30 days, not calendar units.
    /// </summary>
    public static class PeriodTargetDateHelper
    {
        /// <summary>
        /// The start is given on the client's clock, now shifted by timeZoneOffset hours; with the
        /// default 0 it is UTC. AllTime, and any other value, gives DateTime.MinValue.
        /// </summary>
        public static DateTime ToStartDate(Period period, IDateTimeProvider dateTimeProvider, int timeZoneOffset = 0)
        {
            var now = dateTimeProvider.Now.AddHours(timeZoneOffset);

            return period switch
            {
                Period.Hour => now.AddHours(-1),
                Period.Day => now.AddDays(-1),
                Period.Week => now.AddDays(-7),
                Period.Last30days => now.AddDays(-30),
                _ => DateTime.MinValue
            };
        }
    }
}
