/*
 * Filter specification that limits event subscription rows by a set of allowed access group ids,
 * plus a switch for rows that have no access group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListVisibilityFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly long[] _allowedAccessGroupIds;
    private readonly bool _includeSubscriptionsWithoutAccessGroup;

    public EventSubscriptionListVisibilityFilterSpecification(IReadOnlyCollection<long> allowedAccessGroupIds,
        bool includeSubscriptionsWithoutAccessGroup)
    {
        // Duplicate ids are removed and the rest copied into an array that the expression
        // captures; an empty set with the switch off lets no row through.
        _allowedAccessGroupIds = allowedAccessGroupIds.Distinct().ToArray();
        _includeSubscriptionsWithoutAccessGroup = includeSubscriptionsWithoutAccessGroup;
    }

    /// <summary>
    /// Visible are the subscriptions of an allowed access group, and those without a group when
    /// they are included.
    /// </summary>
    public override Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression()
    {
        // Example: ids 1, 1, 2 with the switch off keep rows of groups 1 and 2, and hide group 3
        // and rows with no group.
        return item => (item.AccessGroupId != null && _allowedAccessGroupIds.Contains(item.AccessGroupId.Value))
                       || (_includeSubscriptionsWithoutAccessGroup && item.AccessGroupId == null);
    }
}
