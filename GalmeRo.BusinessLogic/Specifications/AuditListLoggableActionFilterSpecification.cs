/*
 * Keeps audit rows whose Action has the same integer value as the chosen LoggableAction. Both
 * sides are cast to int, so the comparison rests on the numeric values and not on enum names or
 * types.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public sealed class AuditListLoggableActionFilterSpecification
         : FilterSpecification<AuditCustomQueryResultItem>
    {
        private readonly LoggableAction _loggableAction;

        public AuditListLoggableActionFilterSpecification(LoggableAction loggableAction)
        {
            _loggableAction = loggableAction;
        }

        public override Expression<Func<AuditCustomQueryResultItem, bool>> ToExpression()
        {
            return item => (int)item.Action == (int)_loggableAction;
        }
    }
}
