/*
 * Limits audit rows to a time window that ends at the moment the expression is built, tested on
 * ActionTime. Hour, Day, Week and Last30days each set a lower bound, and any other period leaves
 * every row in.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications
{
    public sealed class AuditListPeriodFilterSpecification
        : FilterSpecification<AuditCustomQueryResultItem>
    {
        private readonly Period _period;

        public AuditListPeriodFilterSpecification(Period period)
        {
            _period = period;
        }

        public override Expression<Func<AuditCustomQueryResultItem, bool>> ToExpression()
        {
            // DateTime.UtcNow is read once per ToExpression call and captured, so the window is
            // fixed when the expression is built, not when the query runs.
            var currentDateTime = DateTime.UtcNow;

            if (_period == Period.Hour)
            {
                return auditItem => auditItem.ActionTime >= currentDateTime.AddHours(-1);
            }

            if (_period == Period.Day)
            {
                return auditItem => auditItem.ActionTime >= currentDateTime.AddDays(-1);
            }

            if (_period == Period.Week)
            {
                // For example, at 12:00 UTC, Week keeps rows from 12:00 UTC seven days earlier
                // onward.
                return auditItem => auditItem.ActionTime >= currentDateTime.AddDays(-7);
            }

            if (_period == Period.Last30days)
            {
                return auditItem => auditItem.ActionTime >= currentDateTime.AddDays(-30);
            }

            // Any other period value gives a condition that every DateTime meets, so the filter
            // then narrows nothing.
            return auditItem => auditItem.ActionTime <= DateTime.MaxValue;
        }
    }
}
