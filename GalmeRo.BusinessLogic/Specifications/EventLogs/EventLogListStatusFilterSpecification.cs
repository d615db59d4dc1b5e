/*
 * Filter specification that keeps event log entries whose Status equals the given EventStatus;
 * both sides are cast to int, so the comparison is on the enum's underlying numeric value.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventLogs;

public sealed class EventLogListStatusFilterSpecification : FilterSpecification<EventLog>
{
    private readonly EventStatus _status;

    public EventLogListStatusFilterSpecification(EventStatus status)
    {
        _status = status;
    }

    public override Expression<Func<EventLog, bool>> ToExpression()
    {
        return item => (int)item.Status == (int)_status;
    }
}
