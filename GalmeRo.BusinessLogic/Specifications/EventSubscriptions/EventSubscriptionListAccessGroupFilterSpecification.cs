/*
 * Filter specification that keeps event subscription query rows whose AccessGroupId equals the
 * given id; rows with no access group never match, because a null AccessGroupId is not equal to
 * any long value.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListAccessGroupFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly long _accessGroupId;

    public EventSubscriptionListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}
