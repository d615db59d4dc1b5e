using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using GalmeRo.BusinessLogic.Abstractions.Specifications;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListVisibilityFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly long[] _allowedAccessGroupIds;
    private readonly bool _includeSubscriptionsWithoutAccessGroup;

    public EventSubscriptionListVisibilityFilterSpecification(IReadOnlyCollection<long> allowedAccessGroupIds,
        bool includeSubscriptionsWithoutAccessGroup)
    {
        _allowedAccessGroupIds = allowedAccessGroupIds.Distinct().ToArray();
        _includeSubscriptionsWithoutAccessGroup = includeSubscriptionsWithoutAccessGroup;
    }
}
