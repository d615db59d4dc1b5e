/*
 * Turns a workflow history list filter into one composed specification over
 * WorkflowHistoryCustomQueryResultItem rows. ToSpecifications starts from an empty specification
 * and ANDs one specification for each criterion that is present: schema id, search term, and the
 * period, schema, status and start-type fast filters. Criteria that are absent add nothing.
 * ToExpression collapses the chain into a single predicate.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using Common;
using Master.Common;
using Common.Extensions;
using Common.Filters.Models.Filters.Workflows;
using Common.Models.Enums;

using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

public static class WorkflowHistoryCustomQueryResultItemListFilterExtensions
{
    public static Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression(this WorkflowHistoryListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        return filter.ToSpecifications(dateTimeProvider).ToExpression();
    }

    public static FilterSpecification<WorkflowHistoryCustomQueryResultItem> ToSpecifications(this WorkflowHistoryListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        FilterSpecification<WorkflowHistoryCustomQueryResultItem> specification = new EmptyFilterSpecification<WorkflowHistoryCustomQueryResultItem>();

        if (filter.WorkflowSchemaId.HasValue)
        {
            specification = specification.And(
                new WorkflowHistoryCustomQueryResultItemListSchemaIdFilterSpecification(filter.WorkflowSchemaId.Value));
        }

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification
                .And(new WorkflowHistoryCustomQueryResultItemListSearchTermFilterSpecification(filter.SearchTerm));
        }

        if (filter.FastFilters.TryGetValue<Period>(FilterElements.Period, out var periodValue))
        {
            // The period becomes a start date, worked out from the provider's current time and the
            // runtime time zone offset.
            specification = specification.And(new WorkflowHistoryCustomQueryResultItemListPeriodFilterSpecification(
                PeriodTargetDateHelper.ToStartDate(periodValue, dateTimeProvider, RuntimeContext.TimeZoneOffset)));
        }

        // This and the schema id check above both test WorkflowSchemaId, so when both are given
        // they must agree for any row to match.
        if (filter.FastFilters.TryGetValue<int>(FilterElements.WorkflowSchema, out var schemaValue))
        {
            specification = specification.And(
                new WorkflowHistoryCustomQueryResultItemListProcessFilterSpecification(schemaValue));
        }

        if (filter.FastFilters.TryGetValue<WorkflowStatuses>(FilterElements.ProcessStatus, out var statusValue))
        {
            specification = specification.And(
                new WorkflowHistoryCustomQueryResultItemListStatusFilterSpecification(statusValue));
        }

        if (filter.FastFilters.TryGetValue<WorkflowStartTypes>(FilterElements.StartType, out var startTypeValue))
        {
            specification = specification.And(
                new WorkflowHistoryCustomQueryResultItemListStartTypeFilterSpecification(startTypeValue));
        }
        // Every added specification must hold, since each one is joined with And.
        return specification;
    }
}
