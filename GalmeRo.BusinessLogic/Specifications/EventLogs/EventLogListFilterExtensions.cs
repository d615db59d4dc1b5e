/*
 * Builds one event log specification from a list filter's search term and fast filters, and
 * converts it into a single LINQ expression. Starting from an empty specification, each criterion
 * that is present is joined with And in a fixed order: search term, event type, status, related
 * entity.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventLogs;

public static class EventLogListFilterExtensions
{
    public static Expression<Func<EventLog, bool>> ToExpression(this EventLogListFilter filter)
    {
        FilterSpecification<EventLog> specification = filter.ToSpecifications();
        return specification.ToExpression();
    }

    public static FilterSpecification<EventLog> ToSpecifications(this EventLogListFilter filter)
    {
        // With no search term and no fast filter values, this empty specification is returned as
        // it is.
        FilterSpecification<EventLog> specification = new EmptyFilterSpecification<EventLog>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new EventLogListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // A fast filter adds its specification only when TryGetValue reports a value of the
        // requested type for that element.
        if (filter.FastFilters.TryGetValue<long>(FilterElements.EventType, out long eventTypeId))
        {
            specification = specification.And(new EventLogListEventTypeFilterSpecification(eventTypeId));
        }

        if (filter.FastFilters.TryGetValue<EventStatus>(FilterElements.Status, out EventStatus status))
        {
            specification = specification.And(new EventLogListStatusFilterSpecification(status));
        }

        if (filter.FastFilters.TryGetValue<string>(FilterElements.RelatedEntity, out string relatedEntityType))
        {
            specification = specification.And(new EventLogListRelatedEntityFilterSpecification(relatedEntityType));
        }

        return specification;
    }
}
