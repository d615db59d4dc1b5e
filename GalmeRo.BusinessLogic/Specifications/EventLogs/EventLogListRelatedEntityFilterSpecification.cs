/*
 * Filter specification that keeps event log entries whose RelatedEntityType equals, as a whole
 * string, the entity type given to the constructor; no trimming or case folding is applied here.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventLogs;

public sealed class EventLogListRelatedEntityFilterSpecification : FilterSpecification<EventLog>
{
    private readonly string _relatedEntityType;

    public EventLogListRelatedEntityFilterSpecification(string relatedEntityType)
    {
        _relatedEntityType = relatedEntityType;
    }

    public override Expression<Func<EventLog, bool>> ToExpression()
    {
        return item => item.RelatedEntityType == _relatedEntityType;
    }
}
