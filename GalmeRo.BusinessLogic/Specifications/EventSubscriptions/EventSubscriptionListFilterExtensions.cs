/*
 * Turns an event subscription list filter into one combined predicate over subscription query
 * rows. ToSpecifications starts from an empty specification and ANDs in one specification for each
 * criterion that is present: the search term, event type, handler type, active flag, and either an
 * explicit access group or a visibility restriction. ToExpression runs the same composition and
 * returns the final expression. Event types are translated to message name strings by a private
 * switch before they are matched.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.EventHandling.Contracts.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions
{
    public static class EventSubscriptionListFilterExtensions
    {
        public static Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression(this EventSubscriptionListFilter filter)
        {
            // Delegates to ToSpecifications so the expression and the specification chain are
            // always built by the same rules.
            return filter.ToSpecifications().ToExpression();
        }

        public static FilterSpecification<EventSubscriptionCustomQueryResultItem> ToSpecifications(this EventSubscriptionListFilter filter)
        {
            // The empty specification is the neutral starting point, so a filter with no criteria
            // set produces a specification that adds no condition.
            FilterSpecification<EventSubscriptionCustomQueryResultItem> specifications = new EmptyFilterSpecification<EventSubscriptionCustomQueryResultItem>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specifications = specifications.And(new EventSubscriptionListSearchTermFilterSpecification(filter.SearchTerm));
            }

            // The fast filter holds an enum, but subscriptions are matched by message name, so the
            // value is translated first.
            if (filter.FastFilters.TryGetValue(FilterElements.EventType, out ObservableEntityTypes observableEntityType))
            {
                var internalEventMessageName = ToInternalEventMessageName(observableEntityType);
                specifications = specifications.And(new EventSubscriptionListEventTypeFilterSpecification(internalEventMessageName));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.HandlerType, out EventHandlerActionTypes eventHandlerActionType))
            {
                specifications = specifications.And(new EventSubscriptionListHandlerTypeFilterSpecification(eventHandlerActionType));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.IsActive, out bool isActive))
            {
                specifications = specifications.And(new EventSubscriptionListIsActiveFilterSpecification(isActive));
            }

            // An explicit access group fast filter takes precedence, and the visibility rule is
            // then skipped entirely.
            if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long accessGroupId))
            {
                specifications = specifications.And(new EventSubscriptionListAccessGroupFilterSpecification(accessGroupId));
            }
            else if (filter.IncludeSubscriptionsWithoutAccessGroup || filter.AllowedAccessGroupIds.Count > 0)
            {
                specifications = specifications.And(new EventSubscriptionListVisibilityFilterSpecification(
                    filter.AllowedAccessGroupIds,
                    filter.IncludeSubscriptionsWithoutAccessGroup));
            }

            return specifications;
        }

        /// <summary>
        /// Only the three listed entity types have message names; any other value throws
        /// ArgumentOutOfRangeException while the specification is being built.
        /// </summary>
        private static string ToInternalEventMessageName(ObservableEntityTypes observableEntityType) => observableEntityType switch
        {
            ObservableEntityTypes.Work => "WorkStateChangedMessage",
            ObservableEntityTypes.Workflow => "WorkflowStateChangedMessage",
            ObservableEntityTypes.DataQueue => "DataQueueStateChangedMessage",
            _ => throw new ArgumentOutOfRangeException(nameof(observableEntityType), observableEntityType, null)
        };
    }
}
