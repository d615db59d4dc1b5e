/*
 * Subscription list filter limited to given access group ids, optionally also including
 * subscriptions without an access group.
 */
using System.Collections.Generic;

namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class EventSubscriptionListFilter : ListFilterBase
{
    public IReadOnlyCollection<long> AllowedAccessGroupIds { get; set; } = System.Array.Empty<long>();

    public bool IncludeSubscriptionsWithoutAccessGroup { get; set; }
}
