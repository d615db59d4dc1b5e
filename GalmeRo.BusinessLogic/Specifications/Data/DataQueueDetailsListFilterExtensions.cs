/*
 * Builds the predicate for a data queue's item list. ToSpecifications starts from an empty
 * specification and uses And to chain on a piece for each criterion that is set: queue id, search
 * term, status, priority, creation period, update period and error type. The two period filters go
 * through PeriodTargetDateHelper with the given IDateTimeProvider, so their cut-off dates come
 * from that provider when the specification is built. ToExpression is a shortcut that returns the
 * combined expression tree.
 */
using System.Linq.Expressions;
using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public static class DataQueueDetailsListFilterExtensions
{
    public static Expression<Func<DataQueueItemModel, bool>> ToExpression(this DataQueueDetailsListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        return filter.ToSpecifications(dateTimeProvider).ToExpression();
    }

    public static FilterSpecification<DataQueueItemModel> ToSpecifications(
        this DataQueueDetailsListFilter filter,
        IDateTimeProvider dateTimeProvider)
    {
        FilterSpecification<DataQueueItemModel> specification = new EmptyFilterSpecification<DataQueueItemModel>();

        // DataQueueId is nullable; when it has no value, items from every queue remain.
        if (filter.DataQueueId.HasValue) specification = specification.And(new DataQueueDetailsListQueueIdFilterSpecification(filter.DataQueueId.Value));

        if (!string.IsNullOrEmpty(filter.SearchTerm))
            specification = specification.And(new DataQueueDetailsListSearchTermSpecifications(filter.SearchTerm));

        if (filter.FastFilters.TryGetValue(FilterElements.QueueItemStatus, out QueueItemStatus status))
            specification = specification.And(new DataQueueDetailsListStatusFilterSpecification(status));

        if (filter.FastFilters.TryGetValue(FilterElements.QueueItemPriority, out QueueItemPriority priority))
            specification = specification.And(new DataQueueDetailsListPriorityFilterSpecification(priority));

        // The period is turned into a start date here and stored in the piece, so a specification
        // that is built once and reused later keeps its earlier cut-off.
        if (filter.FastFilters.TryGetValue(FilterElements.Period, out Period period))
            specification = specification.And(new DataQueueDetailsListPeriodFilterSpecification(PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider)));

        // Uses the same period-to-date conversion, but the resulting piece tests UpdateTime
        // instead of CreationTime.
        if (filter.FastFilters.TryGetValue(FilterElements.QueueItemUpdatePeriod, out Period updatePeriod))
            specification = specification.And(new DataQueueDetailsListUpdatePeriodFilterSpecification(PeriodTargetDateHelper.ToStartDate(updatePeriod, dateTimeProvider)));

        if (filter.FastFilters.TryGetValue(FilterElements.QueueItemErrorType, out QueueItemErrorType errorType))
            specification = specification.And(new DataQueueDetailsListErrorTypeFilterSpecification(errorType));

        return specification;
    }
}
