/*
 * Filter specification that keeps event subscription rows whose IsActive flag equals the given
 * value: true selects only active subscriptions and false selects only inactive ones.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListIsActiveFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly bool _isActive;

    public EventSubscriptionListIsActiveFilterSpecification(bool isActive)
    {
        _isActive = isActive;
    }

    public override Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.IsActive == _isActive;
    }
}
