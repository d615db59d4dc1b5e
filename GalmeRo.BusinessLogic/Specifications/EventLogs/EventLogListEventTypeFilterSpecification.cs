/*
 * Filter specification that keeps event log entries whose CustomEventTypeId equals the id given to
 * the constructor; each call to ToExpression builds a new expression over that stored id.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventLogs;

public sealed class EventLogListEventTypeFilterSpecification : FilterSpecification<EventLog>
{
    private readonly long _eventTypeId;

    public EventLogListEventTypeFilterSpecification(long eventTypeId)
    {
        _eventTypeId = eventTypeId;
    }

    public override Expression<Func<EventLog, bool>> ToExpression()
    {
        return item => item.CustomEventTypeId == _eventTypeId;
    }
}
