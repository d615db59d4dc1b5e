/*
 * Turns a workflow log list filter into one predicate over WorkflowLogCustomQueryResultItem,
 * starting from EmptyFilterSpecification and adding specifications with And. When a workflow
 * instance id is present, it is the only criterion used. Otherwise the search term and the period,
 * workflow schema and process status fast filters are each added when present. The date provider
 * is needed only to find the period's start.
 */
using System.Linq.Expressions;
using Master.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public static class WorkflowLogListFilterExtensions
{
    public static Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression(this WorkflowLogListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        var specification = ToSpecifications(filter, dateTimeProvider);

        return specification.ToExpression();
    }

    public static FilterSpecification<WorkflowLogCustomQueryResultItem> ToSpecifications(this WorkflowLogListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        FilterSpecification<WorkflowLogCustomQueryResultItem> specification = new EmptyFilterSpecification<WorkflowLogCustomQueryResultItem>();

        // With an instance id set, the search term and every fast filter are ignored.
        if (filter.WorkflowInstanceId.HasValue)
        {
            specification = specification.And(new WorkflowLogListInstanceFilterSpecification(filter.WorkflowInstanceId.Value));
        }
        else
        {
            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specification = specification.And(new WorkflowLogListSearchTermFilterSpecification(filter.SearchTerm));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.Period, out Period period))
            {
                // The period's start date is taken with RuntimeContext.TimeZoneOffset, and rows
                // must start at or after that date.
                var dateFrom = PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider, RuntimeContext.TimeZoneOffset);
                specification = specification.And(new WorkflowLogListPeriodFilterSpecification(dateFrom));
            }

            // The schema id is read as int and widened to long for the specification.
            if (filter.FastFilters.TryGetValue(FilterElements.WorkflowSchema, out int workflowId))
            {
                specification = specification.And(new WorkflowLogListSchemaFilterSpecification(workflowId));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.ProcessStatus, out WorkflowStatuses status))
            {
                specification = specification.And(new WorkflowLogListStatusFilterSpecification(status));
            }
        }

        return specification;
    }
}
