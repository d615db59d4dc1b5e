/*
 * Filter specification that keeps event subscription query rows whose EventMessageTypeName equals
 * the given name as a whole string. The custom filter builder writes the same column, using the
 * names of the state-changed message classes.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListEventTypeFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly string _messageTypeName;

    public EventSubscriptionListEventTypeFilterSpecification(string messageTypeName)
    {
        _messageTypeName = messageTypeName;
    }

    public override Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.EventMessageTypeName == _messageTypeName;
    }
}
